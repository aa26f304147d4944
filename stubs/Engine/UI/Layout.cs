// Stand-in for the Unity engine (UnityEngine.UI layout groups, LayoutRebuilder; UnityEngine.RectOffset): keep their values, lay nothing out.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	/// <summary> Edge offsets (padding): left, right, top, bottom. </summary>
	[Serializable]
	public class RectOffset
	{
		private int m_Left;
		private int m_Right;
		private int m_Top;
		private int m_Bottom;

		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			m_Left = left;
			m_Right = right;
			m_Top = top;
			m_Bottom = bottom;
		}

		public int left
		{
			get { return m_Left; }
			set { m_Left = value; }
		}

		public int right
		{
			get { return m_Right; }
			set { m_Right = value; }
		}

		public int top
		{
			get { return m_Top; }
			set { m_Top = value; }
		}

		public int bottom
		{
			get { return m_Bottom; }
			set { m_Bottom = value; }
		}

		public int horizontal
		{
			get { return m_Left + m_Right; }
		}

		public int vertical
		{
			get { return m_Top + m_Bottom; }
		}
	}
}

namespace UnityEngine.UI
{
	/// <summary> The base of the layout groups: padding and child alignment, kept. </summary>
	public abstract class LayoutGroup : UIBehaviour
	{
		private RectOffset m_Padding = new RectOffset();
		private TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

		protected LayoutGroup()
		{
		}

		public RectOffset padding
		{
			get { return m_Padding; }
			set { m_Padding = value; }
		}

		public TextAnchor childAlignment
		{
			get { return m_ChildAlignment; }
			set { m_ChildAlignment = value; }
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		private float m_Spacing;

		protected HorizontalOrVerticalLayoutGroup()
		{
		}

		public float spacing
		{
			get { return m_Spacing; }
			set { m_Spacing = value; }
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public HorizontalLayoutGroup()
		{
		}
	}

	/// <summary> Lays nothing out: nothing is drawn, and the rects keep the sizes that were set. </summary>
	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
		}
	}
}
