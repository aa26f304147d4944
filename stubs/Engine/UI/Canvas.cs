// Stand-in for the Unity engine (UnityEngine.Canvas, CanvasGroup): UI roots and groups; plain, draws nothing.
using System;

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	/// <summary> A UI root. Keeps its settings; a root canvas not in world space is screen-sized (see RectTransform). </summary>
	public class Canvas : Behaviour
	{
		private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		private int m_SortingOrder;
		private bool m_OverrideSorting;

		public Canvas()
		{
		}

		public RenderMode renderMode
		{
			get { return m_RenderMode; }
			set { m_RenderMode = value; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		public bool overrideSorting
		{
			get { return m_OverrideSorting; }
			set { m_OverrideSorting = value; }
		}
	}

	/// <summary> Fades and blocks a UI branch: keeps alpha (clamped to 0..1), interactable and blocksRaycasts. </summary>
	public class CanvasGroup : Behaviour
	{
		private float m_Alpha = 1f;
		private bool m_Interactable = true;
		private bool m_BlocksRaycasts = true;
		private bool m_IgnoreParentGroups;

		public CanvasGroup()
		{
		}

		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = Mathf.Clamp01(value); }
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public bool blocksRaycasts
		{
			get { return m_BlocksRaycasts; }
			set { m_BlocksRaycasts = value; }
		}

		public bool ignoreParentGroups
		{
			get { return m_IgnoreParentGroups; }
			set { m_IgnoreParentGroups = value; }
		}
	}
}
