// Stand-in for UnityEngine.ConstantForce: a force added to the object's rigidbody on each fixed step.
namespace UnityEngine
{
	public class ConstantForce : Behaviour
	{
		public Vector3 force { get; set; }
	}
}
