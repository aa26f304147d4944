// Stand-in for the Unity engine (UnityEngine.UI Graphic, MaskableGraphic, Text, Image): keep their values, draw nothing.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}
}

namespace UnityEngine.UI
{
	/// <summary> The base of the UI elements that would draw: a colour. </summary>
	public abstract class Graphic : UIBehaviour
	{
		private Color m_Color = Color.white;

		protected Graphic()
		{
		}

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		protected MaskableGraphic()
		{
		}
	}

	/// <summary> A UI label: keeps its text (null reads back as "") and alignment. </summary>
	public class Text : MaskableGraphic
	{
		private string m_Text = string.Empty;
		private TextAnchor m_Alignment = TextAnchor.UpperLeft;

		public Text()
		{
		}

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public TextAnchor alignment
		{
			get { return m_Alignment; }
			set { m_Alignment = value; }
		}
	}

	/// <summary> A UI image: keeps its sprite, type and fill amount (clamped to 0..1). </summary>
	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1,
			Tiled = 2,
			Filled = 3
		}

		private Sprite m_Sprite;
		private Type m_Type = Type.Simple;
		private float m_FillAmount = 1f;

		public Image()
		{
		}

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Type type
		{
			get { return m_Type; }
			set { m_Type = value; }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}
}
