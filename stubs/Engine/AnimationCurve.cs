// Stand-in for the Unity engine (UnityEngine): AnimationCurve and Keyframe, evaluated between keys as Unity does
// (cubic Hermite with each key's tangents; clamped before the first and after the last key).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Keyframe, this one has no inWeight, outWeight or weightedMode, so no segment
	/// is ever bent by weighted tangents.
	/// </summary>
	public struct Keyframe
	{
		float m_Time;
		float m_Value;
		float m_InTangent;
		float m_OutTangent;

		public Keyframe(float time, float value)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = 0f;
			m_OutTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}

	[Serializable]
	public class AnimationCurve
	{
		/// <summary>
		/// Only the keys are kept. There is no preWrapMode or postWrapMode, so a curve here cannot
		/// loop or ping-pong outside its keys as a Unity curve can.
		/// </summary>
		Keyframe[] m_Keys;

		public AnimationCurve()
		{
			m_Keys = new Keyframe[0];
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			m_Keys = keys != null ? (Keyframe[])keys.Clone() : new Keyframe[0];
			Sort();
		}

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
			set
			{
				m_Keys = value != null ? (Keyframe[])value.Clone() : new Keyframe[0];
				Sort();
			}
		}

		public int length { get { return m_Keys.Length; } }

		public Keyframe this[int index] { get { return m_Keys[index]; } }

		void Sort()
		{
			Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
		}

		public float Evaluate(float time)
		{
			Keyframe[] k = m_Keys;
			int n = k.Length;
			if (n == 0)
				return 0f;
			if (n == 1 || time <= k[0].time)
				return k[0].value;
			if (time >= k[n - 1].time)
				return k[n - 1].value;
			int i = 0;
			int hi = n - 1;
			while (hi - i > 1)
			{
				int mid = (i + hi) / 2;
				if (k[mid].time <= time)
					i = mid;
				else
					hi = mid;
			}
			Keyframe k0 = k[i];
			Keyframe k1 = k[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
				return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
				return k0.value;
			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float m0 = k0.outTangent * dt;
			float m1 = k1.inTangent * dt;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * k0.value + h10 * m0 + h01 * k1.value + h11 * m1;
		}

		public int AddKey(float time, float value)
		{
			int index = AddKey(new Keyframe(time, value));
			if (index >= 0)
				SmoothTangents(index, 0f);
			return index;
		}

		public int AddKey(Keyframe key)
		{
			for (int i = 0; i < m_Keys.Length; i++)
				if (m_Keys[i].time == key.time)
					return -1;
			List<Keyframe> list = new List<Keyframe>(m_Keys);
			list.Add(key);
			m_Keys = list.ToArray();
			Sort();
			return Array.FindIndex(m_Keys, k => k.time == key.time);
		}

		/// <summary> Sets the key's tangents from its neighbours (flat at the ends). </summary>
		public void SmoothTangents(int index, float weight)
		{
			if (index < 0 || index >= m_Keys.Length)
				return;
			Keyframe k = m_Keys[index];
			// The weight argument is ignored: an inner key always gets the plain mean of its two
			// neighbouring slopes. Unity blends the tangents by that weight instead.
			float tangent = 0f;
			if (index > 0 && index < m_Keys.Length - 1)
			{
				Keyframe prev = m_Keys[index - 1];
				Keyframe next = m_Keys[index + 1];
				float inSlope = (k.value - prev.value) / Math.Max(k.time - prev.time, 1E-6f);
				float outSlope = (next.value - k.value) / Math.Max(next.time - k.time, 1E-6f);
				tangent = (inSlope + outSlope) * 0.5f;
			}
			k.inTangent = tangent;
			k.outTangent = tangent;
			m_Keys[index] = k;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return Linear(timeStart, value, timeEnd, value);
		}
	}
}
