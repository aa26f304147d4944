// Stand-in for the Unity engine (UnityEngine.UI Selectable, Button, Slider, Toggle): keep their values and call their events; draw nothing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary> The sprites a sprite-swap selectable shows in each state. </summary>
	[Serializable]
	public struct SpriteState
	{
		private Sprite m_PressedSprite;
		private Sprite m_DisabledSprite;

		public Sprite pressedSprite
		{
			get { return m_PressedSprite; }
			set { m_PressedSprite = value; }
		}

		public Sprite disabledSprite
		{
			get { return m_DisabledSprite; }
			set { m_DisabledSprite = value; }
		}
	}

	/// <summary> A control that can be interactable or not. Interactable as the engine counts it
	/// (IsInteractable) also needs every CanvasGroup above it to be interactable. </summary>
	public class Selectable : UIBehaviour
	{
		public enum Transition
		{
			None = 0,
			ColorTint = 1,
			SpriteSwap = 2,
			Animation = 3
		}

		private bool m_Interactable = true;
		private Transition m_Transition = Transition.ColorTint;
		private SpriteState m_SpriteState;
		private Graphic m_TargetGraphic;

		public Selectable()
		{
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public Transition transition
		{
			get { return m_Transition; }
			set { m_Transition = value; }
		}

		public SpriteState spriteState
		{
			get { return m_SpriteState; }
			set { m_SpriteState = value; }
		}

		public Graphic targetGraphic
		{
			get { return m_TargetGraphic; }
			set { m_TargetGraphic = value; }
		}

		/// <summary> The target graphic as an Image. </summary>
		public Image image
		{
			get { return m_TargetGraphic as Image; }
			set { m_TargetGraphic = value; }
		}

		/// <summary> The Animator on this object (null if none). </summary>
		public Animator animator
		{
			get { return GetComponent<Animator>(); }
		}

		/// <summary> Makes this the event system's selected object. </summary>
		public virtual void Select()
		{
			EventSystem system = EventSystem.current;
			if (system == null)
				return;
			system.SetSelectedGameObject(gameObject);
		}

		/// <summary> Interactable itself and under no non-interactable CanvasGroup (a group that ignores
		/// parent groups ends the search). </summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
				return false;
			Transform current = transform;
			while (current != null)
			{
				bool stop = false;
				foreach (CanvasGroup group in current.GetComponents<CanvasGroup>())
				{
					if (!group.enabled)
						continue;
					if (!group.interactable)
						return false;
					if (group.ignoreParentGroups)
						stop = true;
				}
				if (stop)
					break;
				current = current.parent;
			}
			return true;
		}
	}

	/// <summary> A button: keeps the onClick event that a click would call. </summary>
	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public Button()
		{
		}

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}
	}

	/// <summary> A slider: value kept between minValue and maxValue (whole if wholeNumbers); a change calls
	/// onValueChanged. </summary>
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		private float m_MinValue;
		private float m_MaxValue = 1f;
		private bool m_WholeNumbers;
		private float m_Value;
		private SliderEvent m_OnValueChanged = new SliderEvent();

		public Slider()
		{
		}

		public float minValue
		{
			get { return m_MinValue; }
			set
			{
				if (m_MinValue == value)
					return;
				m_MinValue = value;
				Set(m_Value, true);
			}
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set
			{
				if (m_MaxValue == value)
					return;
				m_MaxValue = value;
				Set(m_Value, true);
			}
		}

		public bool wholeNumbers
		{
			get { return m_WholeNumbers; }
			set
			{
				if (m_WholeNumbers == value)
					return;
				m_WholeNumbers = value;
				Set(m_Value, true);
			}
		}

		public virtual float value
		{
			get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value, true); }
		}

		public SliderEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public virtual void SetValueWithoutNotify(float input)
		{
			Set(input, false);
		}

		private float ClampValue(float input)
		{
			float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_WholeNumbers)
				newValue = Mathf.Round(newValue);
			return newValue;
		}

		protected virtual void Set(float input, bool sendCallback)
		{
			float newValue = ClampValue(input);
			if (m_Value == newValue)
				return;
			m_Value = newValue;
			if (sendCallback)
				m_OnValueChanged.Invoke(newValue);
		}
	}

	/// <summary> A toggle: isOn; a change calls onValueChanged. </summary>
	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		private bool m_IsOn;
		private ToggleEvent m_OnValueChanged = new ToggleEvent();

		public Toggle()
		{
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value, true); }
		}

		public ToggleEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		private void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value)
				return;
			m_IsOn = value;
			if (sendCallback)
				m_OnValueChanged.Invoke(m_IsOn);
		}
	}
}
