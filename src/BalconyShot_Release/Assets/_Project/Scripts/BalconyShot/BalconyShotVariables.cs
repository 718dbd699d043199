/*
 * A ScriptableObject asset of designer-tunable numbers for balcony shot scoring, timing and
 * drapes. Arrays at the same index describe one item, and TargetLocation.Drape reads the drape
 * arrays to pick a weighted drape type.
 */
using UnityEngine;

public class BalconyShotVariables : ScriptableObject
{
	public float m_CarSpeed = 50.0f;
	public float m_Monorail = 180.0f;
	public float m_CarWarningTime = 5.0f;

	public float m_RapidFireReloadTime = 0.15f;
	public float m_NormalReloadTime = 0.65f;
	public float m_BalconyShowSpeed = 0.3f;

	public float m_GameLength = 60.0f;

	/// <summary>
	/// m_SpecialPoints, m_SpecialReward and m_SpecialLife are index-aligned, so each must keep the
	/// same length.
	/// </summary>
	public int[] m_SpecialPoints = {25, 50, 50};
	public BalconyShot.Reward[] m_SpecialReward = { BalconyShot.Reward.None, BalconyShot.Reward.None, BalconyShot.Reward.Multiplier };
	public int[] m_SpecialLife = {30, 30, 30};

	public int m_PreBalconyBounceBonus = 5;
	public int m_AwesomeShotPoints = 150;

	public int[] m_DrapePoints = {3, 30, 50, 75, 100};
	public BalconyShot.Reward[] m_DrapeReward = { BalconyShot.Reward.TimeBonus, BalconyShot.Reward.None, BalconyShot.Reward.None, BalconyShot.Reward.None, BalconyShot.Reward.None };
	/// <summary>
	/// Floor bounds are inclusive and 1-based. TargetLocation subtracts 1 before comparing them
	/// with its zero-based m_Floor, so type 1 fits floors 1 to 2.
	/// </summary>
	public int[] m_DrapeMinFloor = { 1, 1, 3, 5, 6 };
	public int[] m_DrapeMaxFloor = { 7, 2, 4, 6, 7 };
	/// <summary>
	/// Relative odds among the drape types allowed on a floor. A weight of 0 means the type is
	/// never picked.
	/// </summary>
	public int[] m_DrapeWeights = { 1, 4, 3, 2, 1 };

	public int[] m_FloorPoints = {10, 15, 20, 25, 35, 50, 75};
	public int[] m_StreakBonus = {1, 2, 3, 5, 8, 13, 21, 34, 55, 100};

	public int[] m_Ammo = {1, 1, 10, 1};

	public float m_RapidFireSpread = 2.0f;
	public float m_FireballRadius = 6.0f;
	public float m_SplitAmount = 3.0f;

	public float m_BallLifetime = 8.0f;

}
