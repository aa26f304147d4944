// Stand-in for the Unity engine (UnityEngine Camera, Light, RenderSettings, Gizmos, StaticBatchingUtility): keep their values; nothing is drawn.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A camera: keeps its settings and projects points as the engine would onto a Screen.width x
	/// Screen.height screen (perspective by fieldOfView, or orthographic by orthographicSize); the
	/// camera looks along its transform's forward. main is the enabled camera tagged MainCamera, or
	/// the first enabled one.
	/// </summary>
	public class Camera : Behaviour
	{
		private float m_FieldOfView = 60f;
		private float m_NearClipPlane = 0.3f;
		private float m_FarClipPlane = 1000f;
		private bool m_Orthographic;
		private float m_OrthographicSize = 5f;
		private Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		private Matrix4x4 m_CullingMatrix;
		private bool m_CullingMatrixSet;

		public Camera()
		{
		}

		/// <summary> The enabled camera tagged MainCamera, else the first enabled camera, else null. </summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera camera in Object.FindObjectsOfType<Camera>())
				{
					if (!camera.isActiveAndEnabled)
						continue;
					if (camera.gameObject.tag == "MainCamera")
						return camera;
					if (first == null)
						first = camera;
				}
				return first;
			}
		}

		public float fieldOfView
		{
			get { return m_FieldOfView; }
			set { m_FieldOfView = value; }
		}

		public float nearClipPlane
		{
			get { return m_NearClipPlane; }
			set { m_NearClipPlane = value; }
		}

		public float farClipPlane
		{
			get { return m_FarClipPlane; }
			set { m_FarClipPlane = value; }
		}

		public bool orthographic
		{
			get { return m_Orthographic; }
			set { m_Orthographic = value; }
		}

		public float orthographicSize
		{
			get { return m_OrthographicSize; }
			set { m_OrthographicSize = value; }
		}

		public Color backgroundColor
		{
			get { return m_BackgroundColor; }
			set { m_BackgroundColor = value; }
		}

		/// <summary> Screen width over height. </summary>
		public float aspect
		{
			get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
		}

		/// <summary> From world space to the camera's space (x right, y up, z backwards, as in the engine). </summary>
		public Matrix4x4 worldToCameraMatrix
		{
			get { return CameraMatrices.WorldToCamera(transform); }
		}

		/// <summary> What would cull: set by the game, or projection times view once reset. </summary>
		public Matrix4x4 cullingMatrix
		{
			get { return m_CullingMatrixSet ? m_CullingMatrix : CameraMatrices.Projection(this) * worldToCameraMatrix; }
			set
			{
				m_CullingMatrix = value;
				m_CullingMatrixSet = true;
			}
		}

		public void ResetCullingMatrix()
		{
			m_CullingMatrixSet = false;
		}

		/// <summary> Half the view's height at distance depth in front of the camera. </summary>
		private float HalfHeightAt(float depth)
		{
			if (m_Orthographic)
				return m_OrthographicSize;
			return Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
		}

		/// <summary> Pixels from the screen's lower left corner; z is the distance in front of the camera. </summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			float halfHeight = HalfHeightAt(local.z);
			float halfWidth = halfHeight * aspect;
			float x = halfWidth != 0f ? local.x / halfWidth : 0f;
			float y = halfHeight != 0f ? local.y / halfHeight : 0f;
			return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
		}
	}

	/// <summary> A light: keeps its colour and intensity. </summary>
	public class Light : Behaviour
	{
		private Color m_Color = Color.white;
		private float m_Intensity = 1f;

		public Light()
		{
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public float intensity
		{
			get { return m_Intensity; }
			set { m_Intensity = value; }
		}
	}

	/// <summary> The scene's render settings, kept. </summary>
	public static class RenderSettings
	{
		private static Color s_FogColor = new Color(0.5f, 0.5f, 0.5f, 1f);

		public static Color fogColor
		{
			get { return s_FogColor; }
			set { s_FogColor = value; }
		}
	}

	/// <summary> Editor drawing aids: keep their colour, draw nothing. </summary>
	public static class Gizmos
	{
		private static Color s_Color = Color.white;

		public static Color color
		{
			get { return s_Color; }
			set { s_Color = value; }
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}
	}

	/// <summary> Static batching would merge meshes for drawing; nothing is drawn, so it changes nothing. </summary>
	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot)
		{
		}

		public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
		{
		}
	}
}
