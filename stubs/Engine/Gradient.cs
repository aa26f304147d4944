// Stand-in for the Unity engine (UnityEngine): Gradient with colour and alpha keys, evaluated by blending between keys.
using System;

namespace UnityEngine
{
	public enum GradientMode
	{
		Blend = 0,
		Fixed = 1
	}

	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	[Serializable]
	public class Gradient
	{
		GradientColorKey[] m_ColorKeys;
		GradientAlphaKey[] m_AlphaKeys;

		public GradientMode mode;

		public Gradient()
		{
			m_ColorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
			m_AlphaKeys = new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		}

		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])m_ColorKeys.Clone(); }
			set
			{
				m_ColorKeys = value != null ? (GradientColorKey[])value.Clone() : new GradientColorKey[0];
				Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public GradientAlphaKey[] alphaKeys
		{
			get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
			set
			{
				m_AlphaKeys = value != null ? (GradientAlphaKey[])value.Clone() : new GradientAlphaKey[0];
				Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time)
		{
			Color c = EvaluateColor(time);
			c.a = EvaluateAlpha(time);
			return c;
		}

		Color EvaluateColor(float time)
		{
			GradientColorKey[] k = m_ColorKeys;
			if (k.Length == 0)
				return Color.white;
			if (time <= k[0].time)
				return k[0].color;
			for (int i = 1; i < k.Length; i++)
			{
				if (time <= k[i].time)
				{
					if (mode == GradientMode.Fixed)
						return k[i].color;
					float span = k[i].time - k[i - 1].time;
					float t = span > 0f ? (time - k[i - 1].time) / span : 1f;
					return Color.Lerp(k[i - 1].color, k[i].color, t);
				}
			}
			return k[k.Length - 1].color;
		}

		float EvaluateAlpha(float time)
		{
			GradientAlphaKey[] k = m_AlphaKeys;
			if (k.Length == 0)
				return 1f;
			if (time <= k[0].time)
				return k[0].alpha;
			for (int i = 1; i < k.Length; i++)
			{
				if (time <= k[i].time)
				{
					if (mode == GradientMode.Fixed)
						return k[i].alpha;
					float span = k[i].time - k[i - 1].time;
					float t = span > 0f ? (time - k[i - 1].time) / span : 1f;
					return Mathf.Lerp(k[i - 1].alpha, k[i].alpha, t);
				}
			}
			return k[k.Length - 1].alpha;
		}
	}
}
