/*
 * Moves this object by the same offset its Target has moved since Start, on the axes enabled by X,
 * Y and Z, leaving the other axes as they are.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour 
{
	public GameObject Target;

	public bool X = false;
	public bool Y = false;
	public bool Z = false;

	private Vector3 m_vInitialTargetPosition;
	private Vector3 m_vInitialSelfPosition;

    protected void OnDestroy() { this.Target=null; }

	void Start () 
	{
		if (Target == null)
			return;

		m_vInitialTargetPosition = Target.transform.position;
		m_vInitialSelfPosition = this.transform.position;	
	}

	void Update () 
	{
		if (Target == null)
			return;
		
		Vector3 targetOffset = Target.transform.position - m_vInitialTargetPosition;

		Vector3 currentPosition = transform.position;
		Vector3 followedPosition = (m_vInitialSelfPosition + targetOffset);
		
		// Example: the Target moved from (0,0,0) to (2,1,0) and this object started at (5,5,5);
		// with only X set, x becomes 7.
		transform.position = new Vector3(X ? followedPosition.x : currentPosition.x, Y ? followedPosition.y : currentPosition.y, Z ? followedPosition.z : currentPosition.z);

	}

}
