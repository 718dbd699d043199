/*
 * Counts ball hits. The box switches to a copy of the cracked material once damage reaches
 * MinCrackDamage and breaks at MaxDamageLevel. Breaking shows a particle, plays a sound, shrinks
 * and hides the box, and spawns a reward picked at random from RandomTargetObjects. With the
 * defaults of 1 and 2, the first hit cracks the box and the second breaks it. Reset restores
 * scale, damage and material.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;

public class GoodyBox : ActiveSurface
{
	//main objects that this can create upon breaking
    public GameObject[] RandomTargetObjects;
    public GameObject m_breakageParticle;
    private int m_DamageLevel;
    public bool RewardHexagonCoins = true;
    public Material regularMat;
    public Material crackedMat;
	//----InstanceVars----
    public int MinCrackDamage = 1;
    public int MaxDamageLevel = 2;
	
    /// <summary>
    /// A static count shared by all boxes. Reaching exactly 10 triggers the achievement, and any
    /// box's Reset sets the count back to zero.
    /// </summary>
    private static int numBroken = 0;

    //-----------------------------------------
    // PUBLIC
	//-----------------------------------------
    protected override void OnHitSoccerBall(Collision collisionInfo)
    {
        base.OnHitSoccerBall(collisionInfo);
        m_DamageLevel++;
        CheckForBreakage();
    }
	
	private void CheckForBreakage()
	{
		if (m_DamageLevel >= MinCrackDamage && crackedMat != null) //if no material, still do the correct game logic
		{
            this.renderer.material = new Material(crackedMat);
		}
		if (m_DamageLevel >= MaxDamageLevel)
		{
            // play a sound
            TrickShot.Instance.CreateParticle("GBParticle", this.transform.position);
            AudioManager.PlaySFX("BoxBreak", 0.6f);
            numBroken++;
            if (numBroken == 10)
            {
                TrickShot.Instance.HandleAchievementConditionsMet(TrickShot.Achievements.Open10Boxes);
            }
            Vanish();
            Reward();
		}
	}
	
    public override void Reset()
    {
        base.Reset();
        transform.localScale = m_OrigScale;
        m_DamageLevel = 0;
        numBroken = 0;
        renderer.material = regularMat;
        bounceSound = "HitBox";
    }
	
	/// <summary>
	/// Places seven coins: one at the centre plus six at radius 1 in the XY plane, at 30, 90, 150,
	/// 210, 270 and 330 degrees, forming a hexagon.
	/// </summary>
	private void CreateCoinHexagon()
	{
		float theta = Mathf.PI / 6;
		float R = 1;
		TrickShot.Instance.CreateCoin(this.transform.position);
		TrickShot.Instance.CreateCoin(this.transform.position + R * new Vector3(Mathf.Cos(theta), Mathf.Sin(theta), 0));
		TrickShot.Instance.CreateCoin(this.transform.position - R * new Vector3(Mathf.Cos(theta), Mathf.Sin(theta), 0));
		TrickShot.Instance.CreateCoin(this.transform.position + R * new Vector3(Mathf.Cos(-theta), Mathf.Sin(-theta), 0));
		TrickShot.Instance.CreateCoin(this.transform.position - R * new Vector3(Mathf.Cos(-theta), Mathf.Sin(-theta), 0));
		TrickShot.Instance.CreateCoin(this.transform.position + R * new Vector3(Mathf.Cos(3 * theta), Mathf.Sin(3 * theta), 0));
		TrickShot.Instance.CreateCoin(this.transform.position - R * new Vector3(Mathf.Cos(3 * theta), Mathf.Sin(3 * theta), 0));
	}
	
	private void Reward()
	{
        if (RandomTargetObjects != null)
        {
			int length = RandomTargetObjects.Length;
            // The integer Range excludes the upper bound, so every entry is equally likely. An
            // entry named "coin", in any case, produces the coin hexagon instead of a clone.
            GameObject randomObj = RandomTargetObjects[UnityEngine.Random.Range(0, length)];
            if (randomObj.name.ToUpper() == "COIN")
                CreateCoinHexagon();
			else
			{
				GameObject obj = GameObject.Instantiate(randomObj, transform.position, randomObj.transform.rotation) as GameObject;
				obj.transform.parent = TrickShot.Instance.SpawnedObjectParent.transform;
			}
        }
    }

    private void Vanish()
    {
        StartCoroutine(VanishAnimCoroutine(gameObject));
    }

    private IEnumerator VanishAnimCoroutine(GameObject elem)
    {
        float scaleFac = 1.0f;
        // Each frame multiplies the scale by the next factor 1.0, 0.9, 0.8 and so on, so the size
        // follows the running product (0.72 of the start after three frames) before the box is
        // hidden.
        while (scaleFac >= 0.1f)
        {
            elem.transform.localScale *= scaleFac;
            scaleFac -= 0.1f;
            yield return null;
        }
        elem.SetActiveRecursively(false);
    }
}
