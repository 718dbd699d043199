// Part of the UnityEngine stand-in: which fields Unity serializes; it leaves them non-null and copies them on Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serialization
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

		static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		internal static List<FieldInfo> SerializedFields(Type type)
		{
			if (s_Fields.TryGetValue(type, out List<FieldInfo> list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (IsSerializable(f.FieldType)) list.Add(f);
				}
			s_Fields[type] = list;
			return list;
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType && IsEngineType(t)) return true;
			return t.IsSerializable && !t.IsInterface && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t) && !t.IsGenericType;
		}

		static bool IsPlainClass(Type t) { return t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && !t.IsGenericType; }

		// Unity leaves serialized strings, arrays, lists and [Serializable] classes non-null.
		internal static void InitSerializedFields(object obj) { Init(obj, 0); }
		static void Init(object obj, int depth)
		{
			// Nesting stops eight levels down here, while Unity's serializer goes ten deep.
			if (depth > 7) return;
			foreach (FieldInfo f in SerializedFields(obj.GetType()))
			{
				if (f.GetValue(obj) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(obj, "");
				else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType) f.SetValue(obj, Activator.CreateInstance(t));
				else if (IsPlainClass(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				{
					object inner = Activator.CreateInstance(t, true);
					Init(inner, depth + 1);
					f.SetValue(obj, inner);
				}
			}
		}

		// Copies what Unity would copy from one object to its clone, pointing references at the clones in the map.
		internal static void Copy(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				if (IsEngineType(t))
				{
					foreach (FieldInfo f in t.GetFields(Flags))
						if (!f.IsInitOnly && !f.IsLiteral)
							f.SetValue(to, CopyValue(f.GetValue(from), map, 0, true));
				}
			}
			foreach (FieldInfo f in SerializedFields(from.GetType()))
				if (!IsEngineType(f.DeclaringType))
					f.SetValue(to, CopyValue(f.GetValue(from), map, 0, false));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth, bool shallow)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object clone) ? clone : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth, shallow), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) copy.Add(CopyValue(e, map, depth, shallow));
				return copy;
			}
			if (shallow || depth > 7 || !IsPlainClass(t)) return v;
			object inner = Activator.CreateInstance(t, true);
			foreach (FieldInfo f in SerializedFields(t))
				f.SetValue(inner, CopyValue(f.GetValue(v), map, depth + 1, false));
			return inner;
		}
	}
}
