// Part of the UnityEngine stand-in: finds script methods by name, as Unity's messages, SendMessage and Invoke do.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

		// The most derived method of that name with that many parameters, private ones of base classes included.
		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			var key = (type, name, parameters);
			if (s_Cache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameters)
					{
						found = m;
						break;
					}
			s_Cache[key] = found;
			return found;
		}

		// Calls the method on every script of the object; true when one took it.
		internal static bool Send(GameObject go, string name, object value)
		{
			bool got = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
				MethodInfo m = FindMethod(c.GetType(), name, 1);
				if (m != null && value != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) m = null;
				if (m == null || value == null) m = FindMethod(c.GetType(), name, 0) ?? m;
				if (m == null) continue;
				got = true;
				object[] args = null;
				if (m.GetParameters().Length == 1)
				{
					Type p = m.GetParameters()[0].ParameterType;
					args = new object[] { value ?? (p.IsValueType ? Activator.CreateInstance(p) : null) };
				}
				Invoke(c, m, args);
			}
			return got;
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				EngineLoop.Report(e.InnerException);
				return null;
			}
		}
	}
}
