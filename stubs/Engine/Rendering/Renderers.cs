// Stand-in for the Unity engine (UnityEngine Renderer, MeshRenderer, MeshFilter, TextMesh): keep their values; nothing is drawn.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A renderer: enabled, its materials and its world bounds. As in the engine, sharedMaterial(s)
	/// are the assets, and material(s) are copies made once for this renderer and then kept (a
	/// renderer without a material gets a new one). bounds is the world box around the mesh of the
	/// object's MeshFilter (a unit box without one) as the transform places it.
	/// </summary>
	public class Renderer : Component
	{
		private bool m_Enabled = true;
		private Material[] m_Materials = new Material[0];

		public Renderer()
		{
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
					m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		/// <summary> The first material, copied for this renderer the first time. </summary>
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0)
					m_Materials = new Material[1];
				m_Materials[0] = OwnCopy(m_Materials[0]);
				return m_Materials[0];
			}
			set { sharedMaterial = value; }
		}

		/// <summary> All the materials, each copied for this renderer the first time. </summary>
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++)
				{
					if (m_Materials[i] != null)
						m_Materials[i] = OwnCopy(m_Materials[i]);
				}
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		private Material OwnCopy(Material source)
		{
			if (source != null && source.instanceOwner == this)
				return source;
			Material copy = source != null ? new Material(source) : new Material(Shader.Find("Standard"));
			copy.name = (source != null ? source.name : "Default-Material") + " (Instance)";
			copy.instanceOwner = this;
			return copy;
		}

		/// <summary> The world box: the mesh's bounds (or a unit box) through the transform. </summary>
		public Bounds bounds
		{
			get
			{
				Bounds local = new Bounds(Vector3.zero, Vector3.one);
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter != null && filter.sharedMesh != null)
					local = filter.sharedMesh.bounds;
				Vector3 center = local.center;
				Vector3 extents = local.extents;
				Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
				Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
				for (int corner = 0; corner < 8; corner++)
				{
					Vector3 point = new Vector3(
						center.x + ((corner & 1) == 0 ? -extents.x : extents.x),
						center.y + ((corner & 2) == 0 ? -extents.y : extents.y),
						center.z + ((corner & 4) == 0 ? -extents.z : extents.z));
					Vector3 world = transform.TransformPoint(point);
					min = new Vector3(Mathf.Min(min.x, world.x), Mathf.Min(min.y, world.y), Mathf.Min(min.z, world.z));
					max = new Vector3(Mathf.Max(max.x, world.x), Mathf.Max(max.y, world.y), Mathf.Max(max.z, world.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		public MeshRenderer()
		{
		}
	}

	/// <summary> Holds the mesh that a renderer on the object would draw. mesh is a copy made once for this
	/// filter, as in the engine; sharedMesh is the asset. </summary>
	public class MeshFilter : Component
	{
		private Mesh m_Mesh;

		public MeshFilter()
		{
		}

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}

		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null)
				{
					m_Mesh = new Mesh();
					m_Mesh.instanceOwner = this;
				}
				else if (m_Mesh.instanceOwner != this)
				{
					m_Mesh = m_Mesh.CopyFor(this);
				}
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}
	}

	/// <summary> 3D text in the world: keeps its text and colour. </summary>
	public class TextMesh : Component
	{
		private string m_Text = string.Empty;
		private Color m_Color = Color.white;

		public TextMesh()
		{
		}

		public string text
		{
			get { return m_Text; }
			set { m_Text = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}
}
