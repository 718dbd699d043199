// Part of the UnityEngine stand-in: Instantiate clones a GameObject tree with its components, references inside pointed at the clones.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject rootGo = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<Object, Object>();
			if (rootGo == null)
			{
				Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = asset;
				Serialization.Copy(original, asset, map);
				asset.name = original.name + "(Clone)";
				asset.OnEngineClone(original);
				return asset;
			}
			var pairs = new List<(GameObject from, GameObject to)>();
			GameObject root = CloneTree(rootGo, null, map, pairs);
			root.name = rootGo.name + "(Clone)";
			root.transform.position = position ?? rootGo.transform.position;
			root.transform.rotation = rotation ?? rootGo.transform.rotation;
			foreach (var (from, to) in pairs)
				for (int i = 0; i < from.m_Components.Count; i++)
				{
					if (from.m_Components[i] is Transform) continue;
					Serialization.Copy(from.m_Components[i], to.m_Components[i], map);
					to.m_Components[i].OnEngineClone(from.m_Components[i]);
				}
			foreach (var (from, to) in pairs)
			{
				EngineLoop.Register(to);
				if (to.m_Active)
					foreach (Component c in to.m_Components.ToArray())
						EngineLoop.OnAdded(c);
			}
			return map[original];
		}

		static GameObject CloneTree(GameObject from, Transform parent, Dictionary<Object, Object> map, List<(GameObject, GameObject)> pairs)
		{
			GameObject to = new GameObject(from.name, true);
			to.layer = from.layer;
			to.tag = from.tag;
			to.m_Active = from.m_Active;
			map[from] = to;
			pairs.Add((from, to));
			foreach (Component c in from.m_Components)
			{
				Component copy = to.AddComponentInternal(c.GetType());
				map[c] = copy;
				if (copy is Transform t)
				{
					to.SetTransform(t);
					t.SetParent(parent, false);
					t.localPosition = from.transform.localPosition;
					t.localRotation = from.transform.localRotation;
					t.localScale = from.transform.localScale;
				}
			}
			foreach (Transform child in from.transform.Children())
				CloneTree(child.gameObject, to.transform, map, pairs);
			return to;
		}
	}
}
