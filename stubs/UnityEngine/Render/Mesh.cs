// Stand-in for UnityEngine.Mesh: vertex arrays, triangles per sub-mesh and bounds, kept as set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		Color[] m_Colors = new Color[0];
		List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
		internal Component m_Owner;

		public Mesh() { }

		internal Mesh Copy()
		{
			Mesh m = new Mesh();
			m.CopyFrom(this);
			return m;
		}

		void CopyFrom(Mesh source)
		{
			m_Vertices = (Vector3[])source.m_Vertices.Clone();
			m_Normals = (Vector3[])source.m_Normals.Clone();
			m_UV = (Vector2[])source.m_UV.Clone();
			m_Colors = (Color[])source.m_Colors.Clone();
			m_SubMeshes = source.m_SubMeshes.ConvertAll(t => (int[])t.Clone());
			bounds = source.bounds;
		}

		internal override void OnEngineClone(Object original)
		{
			m_Owner = null;
			CopyFrom((Mesh)original);
		}

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public int vertexCount { get { return m_Vertices.Length; } }
		public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
		/// <summary>
		/// Arrays of any length are kept here; Unity rejects normals, uv or colors whose length
		/// differs from the vertex count.
		/// </summary>
		public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_UV); } set { m_UV = Copy(value); } }
		public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
		public Bounds bounds { get; set; }

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				while (m_SubMeshes.Count > Math.Max(value, 1)) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
				while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
			}
		}

		// All sub-meshes' triangles; setting it leaves one sub-mesh. Setting triangles recalculates the bounds, as Unity.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] t in m_SubMeshes) all.AddRange(t);
				return all.ToArray();
			}
			set
			{
				// Indices are not checked against the vertex count; Unity refuses triangles that
				// refer past the vertices.
				m_SubMeshes = new List<int[]> { Copy(value) };
				RecalculateBounds();
			}
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			// A sub-mesh index past the end grows the list here, where Unity reports an error and
			// sets nothing.
			if (submesh >= m_SubMeshes.Count) subMeshCount = submesh + 1;
			m_SubMeshes[submesh] = Copy(triangles);
			RecalculateBounds();
		}

		// Kept as the triangle list the strip makes, alternating the winding, without degenerate triangles.
		public void SetTriangleStrip(int[] triangles, int submesh)
		{
			List<int> list = new List<int>();
			for (int i = 0; triangles != null && i + 2 < triangles.Length; i++)
			{
				int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
				if (a == b || b == c || a == c) continue;
				if ((i & 1) == 0) list.AddRange(new[] { a, b, c });
				else list.AddRange(new[] { b, a, c });
			}
			SetTriangles(list.ToArray(), submesh);
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			bounds = b;
		}

		// Each vertex gets the normalized sum of its triangles' face normals.
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			foreach (int[] tris in m_SubMeshes)
				for (int i = 0; i + 2 < tris.Length; i += 3)
				{
					int a = tris[i], b = tris[i + 1], c = tris[i + 2];
					if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
					Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
					n[a] += face;
					n[b] += face;
					n[c] += face;
				}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_UV = new Vector2[0];
			m_Colors = new Color[0];
			m_SubMeshes = new List<int[]> { new int[0] };
			bounds = new Bounds();
		}
	}
}
