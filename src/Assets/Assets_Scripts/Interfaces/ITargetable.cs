/*
 * Contract for aim targets: an aim position, a ray hitbox test, time-window checks, and aim
 * feedback notifications.
 */
using UnityEngine;

public interface ITargetable{
	Vector3 AimPosition{get;}
	int GetID();
  bool TimingGauge();
	bool AllowedTarget();
	float GetMaxBend();
	float GetLayer();
	bool WithinHitbox(Ray ray);
	bool WithinTime(float time);
	float TimeError(float time);
	void NotifyGoodAim();
	void NotifyBadAim();
	GameObject GetGameObject();
}
