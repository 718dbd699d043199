using UnityEngine;

/// <summary>
/// Reparents this object under an empty "p_"+name object and turns that parent each frame, so the
/// object keeps its local pose.
/// </summary>
public class Billboard : MonoBehaviour
{
	private Camera referenceCamera;
	private Transform emptyParent;
	
	public bool reverseFace;
	public Axis axis = Axis.up;
	public Axis facingAxis = Axis.forward;//This is the Axis that will actually face the camera.
	
	public enum Axis
	{
		up,down,left,right,forward,back
	}
	
	public Vector3 GetAxis(Axis refAxis)
	{
		switch(refAxis) {
		case Axis.down:
			return Vector3.down;
		case Axis.forward:
			return Vector3.forward;
		case Axis.back:
			return Vector3.back;
		case Axis.left:
			return Vector3.left;
		case Axis.right:
			return Vector3.right;
		default:
			return Vector3.up;
		}
	}
	
	void Awake ()
	{
		//Set up things on awake
		if(!referenceCamera) referenceCamera = Camera.main;
		//Create an empty gameobject in the same position as the child
		emptyParent = new GameObject("p_"+gameObject.name).transform;
		// The empty parent takes the original parent and position, so the object's world position
		// is unchanged.
		emptyParent.parent = transform.parent;
		emptyParent.position = transform.position;
		//Now parent the child to the empy object
		
		transform.parent = emptyParent;
	}
	
	void Update ()
	{
		//First we set the empty empty parents forward axis to face the same direction as the camera
		Vector3 opposite;
		if (reverseFace)
		{
			// referenceCamera is set only in Awake from Camera.main, so a main camera must exist
			// by then.
			opposite= emptyParent.position + referenceCamera.transform.rotation * Vector3.forward;
		} else {
			opposite = emptyParent.position + referenceCamera.transform.rotation * Vector3.back;
		}
		// The camera's chosen axis is used as the up hint, keeping roll aligned with the camera.
		Vector3 upwards =  referenceCamera.transform.rotation * GetAxis(axis);
		emptyParent.LookAt(opposite, upwards);
		//Since the child is childed to the empty, it assumes the same orientation.  However we actually what the child to face the camera along the specified Facing Axis.
		
		//Now we need to rotate the facing axis to the same rotation as the emptyParent.forward
		Quaternion QuatA = Quaternion.FromToRotation(Vector3.forward, GetAxis(facingAxis));
		
		// The extra rotation makes facingAxis, rather than forward, point where forward pointed.
		emptyParent.Rotate(QuatA.eulerAngles);
	}
	
	protected void OnDestroy()
	{
		referenceCamera = null;
		// The empty parent is made per instance and would otherwise stay in the scene.
		if (emptyParent != null) Destroy(emptyParent.gameObject);
		emptyParent = null;
	}
}
