// Stand-in for UnityEngine.LayerMask and the project's tag manager: layer and tag names read from ProjectSettings/TagManager.txt next to the assemblies.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public struct LayerMask
	{
		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

		public static int NameToLayer(string layerName)
		{
			return TagManager.NameToLayer(layerName);
		}

		public static string LayerToName(int layer)
		{
			return TagManager.LayerToName(layer);
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0)
					mask |= 1 << layer;
			}
			return mask;
		}
	}

	// Unity's built-in layers and tags plus those of ProjectSettings/TagManager.txt: lines "layer N Name" and "tag Name", '#' starts a comment.
	internal static class TagManager
	{
		static string[] layers;
		static List<string> tags;

		static readonly string[] builtinTags = { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };

		static void Load()
		{
			if (layers != null)
				return;
			string[] l = new string[32];
			l[0] = "Default";
			l[1] = "TransparentFX";
			l[2] = "Ignore Raycast";
			l[4] = "Water";
			List<string> t = new List<string>(builtinTags);
			string file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.txt");
			if (File.Exists(file))
			{
				foreach (string raw in File.ReadAllLines(file))
				{
					string line = raw.Trim();
					if (line.Length == 0 || line.StartsWith("#"))
						continue;
					if (line.StartsWith("layer "))
					{
						string rest = line.Substring(6).Trim();
						int sp = rest.IndexOf(' ');
						int n;
						// Any of the 32 layers can be renamed this way, built-in ones included,
						// while Unity keeps Default, TransparentFX, Ignore Raycast and Water
						// fixed.
						if (sp > 0 && int.TryParse(rest.Substring(0, sp), out n) && n >= 0 && n < 32)
							l[n] = rest.Substring(sp + 1).Trim();
					}
					else if (line.StartsWith("tag "))
					{
						string name = line.Substring(4).Trim();
						if (!t.Contains(name))
							t.Add(name);
					}
				}
			}
			tags = t;
			layers = l;
		}

		public static int NameToLayer(string name)
		{
			Load();
			return string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(layers, name);
		}

		public static string LayerToName(int layer)
		{
			Load();
			return layer >= 0 && layer < 32 && layers[layer] != null ? layers[layer] : "";
		}

		public static bool IsTag(string tag)
		{
			Load();
			return tags.Contains(tag);
		}
	}
}
