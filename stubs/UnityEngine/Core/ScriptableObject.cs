// Stand-in for UnityEngine.ScriptableObject: a data asset, created with its serialized fields non-null.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			// An abstract type throws here, while Unity returns null.
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serialization.InitSerializedFields(so);
			EngineLoop.RegisterAsset(so);
			EngineLoop.Call(so, "Awake");
			EngineLoop.Call(so, "OnEnable");
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
