// Stand-in for Unity's yield instructions: what a coroutine may wait for.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Done;
		internal object m_Wait;
		internal float m_Until;
		internal int m_MinFrame;
	}

	// What a coroutine waits on until it is done (WWW, AsyncOperation).
	internal interface IEngineWait
	{
		bool IsDone { get; }
	}
}
