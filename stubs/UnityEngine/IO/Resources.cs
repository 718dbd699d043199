// Stand-in for UnityEngine.Resources and TextAsset: text assets from the Resources folder next to the assemblies, blank placeholders for missing art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_Bytes = new byte[0];

		internal TextAsset()
		{
		}

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_Bytes = bytes;
		}

		public string text
		{
			get
			{
				int bom = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, bom, m_Bytes.Length - bom);
			}
		}

		public byte[] bytes { get { return m_Bytes; } }

		public override string ToString()
		{
			return text;
		}
	}

	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".xml", ".bytes", ".json", ".csv" };
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		static Resources()
		{
			EngineLoop.resetting += cache.Clear;
		}

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		// The file of a text asset at a Resources path ("Folder/name", no extension), matching names without regard to case as Unity does.
		static string FindText(string path)
		{
			string dir = Root;
			string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
			for (int i = 0; i < parts.Length - 1; i++)
			{
				dir = Entry(dir, parts[i], true);
				if (dir == null)
					return null;
			}
			foreach (string ext in textExtensions)
			{
				string file = Entry(dir, parts[parts.Length - 1] + ext, false);
				if (file != null)
					return file;
			}
			return null;
		}

		static string Entry(string dir, string name, bool isDir)
		{
			string exact = Path.Combine(dir, name);
			if (isDir ? Directory.Exists(exact) : File.Exists(exact))
				return exact;
			if (!Directory.Exists(dir))
				return null;
			foreach (string e in isDir ? Directory.GetDirectories(dir) : Directory.GetFiles(dir))
				if (string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase))
					return e;
			return null;
		}

		static TextAsset ReadText(string file)
		{
			string key = "file:" + file;
			Object o;
			if (!cache.TryGetValue(key, out o) || o == null)
				cache[key] = o = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			return (TextAsset)o;
		}

		static Object Placeholder(string path, Type type)
		{
			// only art has a placeholder: a missing data asset (a ScriptableObject) loads as null, as in Unity
			if (type.IsAbstract || type == typeof(Object) || type == typeof(TextAsset) || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
				return null;
			string key = type.FullName + ":" + path.ToLowerInvariant();
			Object o;
			if (cache.TryGetValue(key, out o) && o != null)
				return o;
			// Unlike Unity, which returns null for a path it cannot find, a missing art asset
			// comes back as a new blank object named after the last path segment, cached per type
			// and lowercased path so repeated loads give the same instance.
			if (type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null)
				o = (Object)Activator.CreateInstance(type, true);
			else if (typeof(Texture2D).IsAssignableFrom(type) && type.GetConstructor(new[] { typeof(int), typeof(int) }) != null)
				o = (Object)Activator.CreateInstance(type, 4, 4);
			else
				return null;
			o.name = Path.GetFileName(path.Replace('\\', '/').TrimEnd('/'));
			cache[key] = o;
			return o;
		}

		/// <summary>
		/// Only text files are looked for, so a path without a matching text file gives null, where
		/// Unity returns the asset of any type at that path.
		/// </summary>
		public static Object Load(string path)
		{
			string file = FindText(path);
			return file != null ? ReadText(file) : null;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindText(path);
				if (file != null)
					return ReadText(file);
			}
			return Placeholder(path, systemTypeInstance);
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		/// <summary>
		/// Only text files are collected, so for any type a TextAsset cannot be assigned to the
		/// array is empty, while Unity returns every asset of that type at the path.
		/// </summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> found = new List<Object>();
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				string dir = Root;
				foreach (string part in path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
				{
					dir = dir == null ? null : Entry(dir, part, true);
				}
				if (dir != null)
				{
					string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
					Array.Sort(files, StringComparer.Ordinal);
					foreach (string f in files)
						if (Array.IndexOf(textExtensions, Path.GetExtension(f).ToLowerInvariant()) >= 0)
							found.Add(ReadText(f));
				}
			}
			Array result = Array.CreateInstance(systemTypeInstance, found.Count);
			for (int i = 0; i < found.Count; i++)
				result.SetValue(found[i], i);
			return (Object[])result;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(cache))
				if (ReferenceEquals(kv.Value, assetToUnload))
					cache.Remove(kv.Key);
		}

		/// <summary>
		/// Releases nothing: cached assets stay until the engine loop resets, while Unity unloads
		/// assets nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}
	}
}
