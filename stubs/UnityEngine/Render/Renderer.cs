// Stand-in for UnityEngine.Renderer and its kinds, and MeshFilter: data holders for materials, meshes, bounds and line points.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// As Unity: the first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = Instance(m_Materials[0]);
				return m_Materials[0];
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++)
					m_Materials[i] = Instance(m_Materials[i]);
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		Material Instance(Material m)
		{
			if (m != null && ReferenceEquals(m.m_Owner, this)) return m;
			Material copy = m == null ? new Material() : new Material(m);
			copy.name = (m == null ? "Default-Material" : m.name) + " (Instance)";
			copy.m_Owner = this;
			return copy;
		}

		// The world box of the mesh, or of a unit cube, placed by the transform.
		public Bounds bounds
		{
			get
			{
				Mesh mesh = LocalMesh;
				Bounds local = mesh != null && mesh.vertexCount > 0 ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 c = local.center, e = local.extents;
				Bounds world = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					world.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return world;
			}
		}

		internal virtual Mesh LocalMesh { get { return null; } }
	}

	public class MeshRenderer : Renderer
	{
		internal override Mesh LocalMesh
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				return f != null ? f.sharedMesh : null;
			}
		}
	}

	public class SkinnedMeshRenderer : Renderer { }

	public sealed class TrailRenderer : Renderer { }

	public sealed class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0) return;
			if (index >= m_Positions.Length) Array.Resize(ref m_Positions, index + 1);
			m_Positions[index] = position;
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		// As Unity: the first read gives this filter its own copy of the shared mesh.
		public Mesh mesh
		{
			get
			{
				Mesh m = sharedMesh;
				if (m != null && ReferenceEquals(m.m_Owner, this)) return m;
				Mesh copy = m == null ? new Mesh() : m.Copy();
				copy.name = (m == null ? "" : m.name) + " Instance";
				copy.m_Owner = this;
				sharedMesh = copy;
				return copy;
			}
			set { sharedMesh = value; }
		}
	}
}
