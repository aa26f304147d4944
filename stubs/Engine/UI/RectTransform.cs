// Stand-in for the Unity engine (UnityEngine.RectTransform): a UI transform's rectangle; plain, draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A Transform with a rectangle, worked out as the engine does: the size is the parent's size times
	/// (anchorMax - anchorMin) plus sizeDelta, the pivot sits at anchoredPosition from the anchor
	/// reference point (the anchors lerped by the pivot inside the parent's rect). anchoredPosition is
	/// read from and written to localPosition, so both views agree. A root canvas (a Canvas on an
	/// object without a RectTransform parent, not in world space) is screen-sized, as the engine drives
	/// it. Changing a rect keeps its children's anchoredPositions, as the engine does.
	/// </summary>
	public class RectTransform : Transform
	{

		private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		private Vector2 m_SizeDelta = new Vector2(100f, 100f);
		private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		public RectTransform()
		{
		}

		/// <summary> The rectangle in local space: its origin is the pivot. </summary>
		public Rect rect
		{
			get
			{
				Vector2 size = GetSize();
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 anchorMin
		{
			get { return m_AnchorMin; }
			set { ChangeKeepingPositions(true, () => m_AnchorMin = value); }
		}

		public Vector2 anchorMax
		{
			get { return m_AnchorMax; }
			set { ChangeKeepingPositions(true, () => m_AnchorMax = value); }
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { ChangeKeepingPositions(false, () => m_SizeDelta = value); }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { ChangeKeepingPositions(true, () => m_Pivot = value); }
		}

		public Vector2 anchoredPosition
		{
			get
			{
				Vector3 local = localPosition;
				Vector2 reference = AnchorReference();
				return new Vector2(local.x - reference.x, local.y - reference.y);
			}
			set
			{
				Vector2 reference = AnchorReference();
				localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
			}
		}

		public Vector3 anchoredPosition3D
		{
			get
			{
				Vector2 position = anchoredPosition;
				return new Vector3(position.x, position.y, localPosition.z);
			}
			set
			{
				Vector2 reference = AnchorReference();
				localPosition = new Vector3(reference.x + value.x, reference.y + value.y, value.z);
			}
		}

		/// <summary> The lower left corner relative to the lower left anchor. </summary>
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 offset = value - (anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot));
				sizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
			}
		}

		/// <summary> The upper right corner relative to the upper right anchor. </summary>
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 offset = value - (anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot));
				sizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, m_Pivot);
			}
		}

		/// <summary> The parent's rect, or an empty rect at the origin when the parent is not a RectTransform. </summary>
		private Rect ParentRect()
		{
			RectTransform parentRect = parent as RectTransform;
			return parentRect != null ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);
		}

		private Vector2 GetSize()
		{
			RectTransform parentRect = parent as RectTransform;
			if (parentRect == null)
			{
				Canvas canvas = GetComponent<Canvas>();
				if (canvas != null && canvas.renderMode != RenderMode.WorldSpace)
					return new Vector2(Screen.width, Screen.height);
				return m_SizeDelta;
			}
			Rect parentArea = parentRect.rect;
			return new Vector2(parentArea.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x,
				parentArea.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
		}

		/// <summary> The anchor reference point in the parent's space. </summary>
		private Vector2 AnchorReference()
		{
			Rect parentArea = ParentRect();
			float x = Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x);
			float y = Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y);
			return new Vector2(parentArea.x + parentArea.width * x, parentArea.y + parentArea.height * y);
		}

		/// <summary> Makes a change to this rect; the children's anchoredPositions (and this one's if
		/// keepOwn) stay what they were, as the engine keeps them. </summary>
		private void ChangeKeepingPositions(bool keepOwn, Action change)
		{
			List<RectTransform> rects = new List<RectTransform>();
			if (keepOwn)
				rects.Add(this);
			CollectChildRects(this, rects);
			Vector2[] positions = new Vector2[rects.Count];
			for (int i = 0; i < rects.Count; i++)
				positions[i] = rects[i].anchoredPosition;
			change();
			for (int i = 0; i < rects.Count; i++)
				rects[i].anchoredPosition = positions[i];
		}

		private static void CollectChildRects(Transform root, List<RectTransform> rects)
		{
			for (int i = 0; i < root.childCount; i++)
			{
				Transform child = root.GetChild(i);
				RectTransform childRect = child as RectTransform;
				if (childRect != null)
					rects.Add(childRect);
				CollectChildRects(child, rects);
			}
		}
	}
}
