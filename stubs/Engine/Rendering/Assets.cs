// Stand-in for the Unity engine (UnityEngine Texture, Texture2D, Sprite, Shader, Material, Mesh): art assets that keep their values; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary> A texture: only its size. </summary>
	public class Texture : Object
	{
		private int m_Width;
		private int m_Height;

		protected Texture()
		{
		}

		public virtual int width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		public virtual int height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}
	}

	public class Texture2D : Texture
	{
		private Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	/// <summary> A sprite: a rect of a texture with a pivot (in pixels, as the engine gives it). </summary>
	public class Sprite : Object
	{
		private Texture2D m_Texture;
		private Rect m_Rect;
		private Vector2 m_Pivot;

		private Sprite()
		{
		}

		/// <summary> pivot is normalized (0..1) within rect, as the engine takes it. </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite sprite = new Sprite();
			sprite.m_Texture = texture;
			sprite.m_Rect = rect;
			sprite.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			return sprite;
		}

		public Texture2D texture
		{
			get { return m_Texture; }
		}

		public Rect rect
		{
			get { return m_Rect; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
		}
	}

	/// <summary> A shader: a name. Find gives one shader per name. The global properties that materials
	/// would read are kept and read back (colours and vectors share one table, as in the engine). </summary>
	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		private static readonly Dictionary<string, Vector4> s_GlobalVectors = new Dictionary<string, Vector4>();
		private static readonly Dictionary<string, float> s_GlobalFloats = new Dictionary<string, float>();

		private Shader()
		{
		}

		/// <summary> The shader of that name (the same object each time). </summary>
		public static Shader Find(string name)
		{
			if (name == null)
				return null;
			Shader shader;
			if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader();
				shader.name = name;
				s_Shaders[name] = shader;
			}
			return shader;
		}

		public static void SetGlobalColor(string name, Color value)
		{
			s_GlobalVectors[name] = new Vector4(value.r, value.g, value.b, value.a);
		}

		/// <summary> The colour set under that name, or clear black if none was. </summary>
		public static Color GetGlobalColor(string name)
		{
			Vector4 value;
			if (!s_GlobalVectors.TryGetValue(name, out value))
				return new Color(0f, 0f, 0f, 0f);
			return new Color(value.x, value.y, value.z, value.w);
		}

		public static void SetGlobalVector(string name, Vector4 value)
		{
			s_GlobalVectors[name] = value;
		}

		public static void SetGlobalFloat(string name, float value)
		{
			s_GlobalFloats[name] = value;
		}
	}

	/// <summary> A material: a shader and the properties set on it, kept and read back. "_Color" reads
	/// white until set and "_MainTex" is mainTexture, as with the engine's standard shaders. </summary>
	public class Material : Object
	{
		private Shader m_Shader;
		private int m_RenderQueue = -1;
		private Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		/// <summary> The renderer (or none) for which this material is a per-renderer copy. </summary>
		internal Renderer instanceOwner;

		private Material()
		{
		}

		public Material(Shader shader)
		{
			m_Shader = shader;
		}

		/// <summary> A copy of source: its shader, properties and name. </summary>
		public Material(Material source)
		{
			if (source == null)
				return;
			m_Shader = source.m_Shader;
			m_RenderQueue = source.m_RenderQueue;
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			name = source.name;
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		/// <summary> -1 means the shader's own queue. </summary>
		public int renderQueue
		{
			get { return m_RenderQueue; }
			set { m_RenderQueue = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public void SetColor(string name, Color value)
		{
			m_Vectors[name] = new Vector4(value.r, value.g, value.b, value.a);
		}

		public Color GetColor(string name)
		{
			Vector4 value;
			if (m_Vectors.TryGetValue(name, out value))
				return new Color(value.x, value.y, value.z, value.w);
			return name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
		}

		public void SetFloat(string name, float value)
		{
			m_Floats[name] = value;
		}

		public float GetFloat(string name)
		{
			float value;
			m_Floats.TryGetValue(name, out value);
			return value;
		}

		public void SetTexture(string name, Texture value)
		{
			m_Textures[name] = value;
		}

		public Texture GetTexture(string name)
		{
			Texture value;
			m_Textures.TryGetValue(name, out value);
			return value;
		}

	}

	/// <summary> A mesh: vertices, triangles and bounds (worked out again when the vertices change). </summary>
	public class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];
		private int[] m_Triangles = new int[0];
		private Bounds m_Bounds;

		/// <summary> The filter (or none) for which this mesh is a per-filter copy. </summary>
		internal MeshFilter instanceOwner;

		public Mesh()
		{
		}

		/// <summary> A copy of the vertices; setting them works the bounds out again. </summary>
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
				RecalculateBounds();
			}
		}

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set { m_Triangles = value != null ? (int[])value.Clone() : new int[0]; }
		}

		public Bounds bounds
		{
			get { return m_Bounds; }
			set { m_Bounds = value; }
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = m_Vertices[0];
			Vector3 max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			m_Bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		/// <summary> A copy for a filter's own use. </summary>
		internal Mesh CopyFor(MeshFilter owner)
		{
			Mesh copy = new Mesh();
			copy.m_Vertices = (Vector3[])m_Vertices.Clone();
			copy.m_Triangles = (int[])m_Triangles.Clone();
			copy.m_Bounds = m_Bounds;
			copy.name = name + " Instance";
			copy.instanceOwner = owner;
			return copy;
		}
	}
}
