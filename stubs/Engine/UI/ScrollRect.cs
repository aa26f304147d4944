// Stand-in for the Unity engine (UnityEngine.UI.ScrollRect): moves its content as the engine does; draws nothing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// A scroll view. normalizedPosition is read from and written to the content's position inside
	/// the viewport (0 = content's left/bottom edge at the view's, 1 = right/top edge at the view's;
	/// setting it stops the motion on that axis). Each LateUpdate moves the content as the engine does
	/// when it is not dragged (see LateUpdate), in real time. Without a content, the values set are
	/// just kept.
	/// </summary>
	public class ScrollRect : UIBehaviour
	{
		public enum MovementType
		{
			Unrestricted = 0,
			Elastic = 1,
			Clamped = 2
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		private RectTransform m_Content;
		private RectTransform m_Viewport;
		private bool m_Horizontal = true;
		private bool m_Vertical = true;
		private MovementType m_MovementType = MovementType.Elastic;
		private bool m_Inertia = true;
		private float m_DecelerationRate = 0.135f;
		private Vector2 m_Velocity;
		private float m_Elasticity = 0.1f;
		private Vector2 m_StoredNormalizedPosition;
		private Vector2 m_PrevPosition;
		private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		public ScrollRect()
		{
		}

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public RectTransform viewport
		{
			get { return m_Viewport; }
			set { m_Viewport = value; }
		}

		public bool horizontal
		{
			get { return m_Horizontal; }
			set { m_Horizontal = value; }
		}

		public bool vertical
		{
			get { return m_Vertical; }
			set { m_Vertical = value; }
		}

		public bool inertia
		{
			get { return m_Inertia; }
			set { m_Inertia = value; }
		}

		/// <summary> Seconds an elastic content takes to spring back into the view. </summary>
		public float elasticity
		{
			get { return m_Elasticity; }
			set { m_Elasticity = value; }
		}

		public float decelerationRate
		{
			get { return m_DecelerationRate; }
			set { m_DecelerationRate = value; }
		}

		public Vector2 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		public ScrollRectEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set
			{
				SetNormalizedPosition(value.x, 0);
				SetNormalizedPosition(value.y, 1);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return GetNormalizedPosition(0); }
			set { SetNormalizedPosition(value, 0); }
		}

		public float verticalNormalizedPosition
		{
			get { return GetNormalizedPosition(1); }
			set { SetNormalizedPosition(value, 1); }
		}

		private RectTransform ViewRect
		{
			get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
		}

		/// <summary> The view's rect and the content's box in the view's space, on one axis; the content's
		/// box is grown to the view's size (around the content's pivot) when smaller, as the engine does. </summary>
		private void GetBounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
		{
			RectTransform view = ViewRect;
			Rect viewArea = view != null ? view.rect : new Rect(0f, 0f, 0f, 0f);
			viewMin = axis == 0 ? viewArea.x : viewArea.y;
			viewSize = axis == 0 ? viewArea.width : viewArea.height;

			Rect contentArea = m_Content.rect;
			float lo = float.PositiveInfinity;
			float hi = float.NegativeInfinity;
			for (int corner = 0; corner < 4; corner++)
			{
				float cx = (corner & 1) == 0 ? contentArea.x : contentArea.x + contentArea.width;
				float cy = (corner & 2) == 0 ? contentArea.y : contentArea.y + contentArea.height;
				Vector3 world = m_Content.TransformPoint(new Vector3(cx, cy, 0f));
				Vector3 inView = view != null ? view.InverseTransformPoint(world) : world;
				float value = axis == 0 ? inView.x : inView.y;
				lo = Mathf.Min(lo, value);
				hi = Mathf.Max(hi, value);
			}
			contentMin = lo;
			contentSize = hi - lo;
			if (contentSize < viewSize)
			{
				float pivot = axis == 0 ? m_Content.pivot.x : m_Content.pivot.y;
				contentMin -= (viewSize - contentSize) * pivot;
				contentSize = viewSize;
			}
		}

		private float GetNormalizedPosition(int axis)
		{
			if (m_Content == null)
				return axis == 0 ? m_StoredNormalizedPosition.x : m_StoredNormalizedPosition.y;
			float viewMin, viewSize, contentMin, contentSize;
			GetBounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
			float hidden = contentSize - viewSize;
			if (hidden <= 0.0001f)
				return viewMin > contentMin ? 1f : 0f;
			return (viewMin - contentMin) / hidden;
		}

		private void SetNormalizedPosition(float value, int axis)
		{
			if (m_Content == null)
			{
				if (axis == 0)
					m_StoredNormalizedPosition = new Vector2(value, m_StoredNormalizedPosition.y);
				else
					m_StoredNormalizedPosition = new Vector2(m_StoredNormalizedPosition.x, value);
				return;
			}
			float viewMin, viewSize, contentMin, contentSize;
			GetBounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
			float hidden = contentSize - viewSize;
			float newContentMin = viewMin - value * hidden;
			float shift = newContentMin - contentMin;
			if (Mathf.Abs(shift) <= 0.01f)
				return;
			Vector3 local = m_Content.localPosition;
			if (axis == 0)
			{
				local.x += shift;
				m_Velocity = new Vector2(0f, m_Velocity.y);
			}
			else
			{
				local.y += shift;
				m_Velocity = new Vector2(m_Velocity.x, 0f);
			}
			m_Content.localPosition = local;
		}

		/// <summary> How far the content, moved by delta, must move on one axis to fill the view again
		/// (0 when it does, or when the axis or the movement type does not hold it). </summary>
		private float EdgeOffset(int axis, float delta)
		{
			if (m_MovementType == MovementType.Unrestricted)
				return 0f;
			if (axis == 0 ? !m_Horizontal : !m_Vertical)
				return 0f;
			float viewMin, viewSize, contentMin, contentSize;
			GetBounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
			float min = contentMin + delta;
			float max = contentMin + contentSize + delta;
			if (min > viewMin)
				return viewMin - min;
			if (max < viewMin + viewSize)
				return viewMin + viewSize - max;
			return 0f;
		}

		/// <summary> As the engine does after the frame's updates: out of bounds, an elastic content
		/// springs back (smoothed over elasticity seconds); else velocity moves it and decays by
		/// decelerationRate per second (inertia); a clamped content stops at the edges. A change of
		/// position calls onValueChanged. </summary>
		protected virtual void LateUpdate()
		{
			if (m_Content == null)
				return;
			float deltaTime = Time.unscaledDeltaTime;
			Vector2 start = m_Content.anchoredPosition;
			if (deltaTime > 0f)
			{
				Vector2 position = start;
				Vector2 velocity = m_Velocity;
				for (int axis = 0; axis < 2; axis++)
				{
					float offset = EdgeOffset(axis, 0f);
					if (offset == 0f && velocity[axis] == 0f)
						continue;
					if (m_MovementType == MovementType.Elastic && offset != 0f)
					{
						float speed = velocity[axis];
						position[axis] = Mathf.SmoothDamp(start[axis], start[axis] + offset, ref speed, m_Elasticity, Mathf.Infinity, deltaTime);
						if (Mathf.Abs(speed) < 1f)
							speed = 0f;
						velocity[axis] = speed;
					}
					else if (m_Inertia)
					{
						velocity[axis] *= Mathf.Pow(m_DecelerationRate, deltaTime);
						if (Mathf.Abs(velocity[axis]) < 1f)
							velocity[axis] = 0f;
						position[axis] += velocity[axis] * deltaTime;
					}
					else
					{
						velocity[axis] = 0f;
					}
				}
				if (m_MovementType == MovementType.Clamped)
				{
					for (int axis = 0; axis < 2; axis++)
						position[axis] += EdgeOffset(axis, position[axis] - start[axis]);
				}
				m_Velocity = velocity;
				if (!m_Horizontal)
					position.x = start.x;
				if (!m_Vertical)
					position.y = start.y;
				if (position.x != start.x || position.y != start.y)
					m_Content.anchoredPosition = position;
			}
			Vector2 now = m_Content.anchoredPosition;
			if (now.x != m_PrevPosition.x || now.y != m_PrevPosition.y)
			{
				m_PrevPosition = now;
				m_OnValueChanged.Invoke(normalizedPosition);
			}
		}
	}
}
