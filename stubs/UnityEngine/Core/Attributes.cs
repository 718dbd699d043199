// Stand-in for the Unity attributes the scripts carry; the engine reads SerializeField.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.Internal
{
	// Unity's namespace of internal attributes; the scripts only name it in a using.
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
	public sealed class ExcludeFromDocsAttribute : Attribute { }
}
