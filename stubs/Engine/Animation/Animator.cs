// Stand-in for the Unity engine (UnityEngine.Animator): keeps its parameters and the state last played; animates nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary> What the Animator tells about the state it is in. </summary>
	public struct AnimatorStateInfo
	{
		private readonly string m_Name;
		private readonly float m_NormalizedTime;

		internal AnimatorStateInfo(string name, float normalizedTime)
		{
			m_Name = name;
			m_NormalizedTime = normalizedTime;
		}

		public bool IsName(string name)
		{
			return m_Name != null && (m_Name == name || m_Name.EndsWith("." + name, StringComparison.Ordinal) || name.EndsWith("." + m_Name, StringComparison.Ordinal));
		}

		public float normalizedTime
		{
			get { return m_NormalizedTime; }
		}
	}

	/// <summary>
	/// An animator without a state machine: triggers, bools and floats are kept and read back
	/// (a trigger stays set until ResetTrigger, as nothing consumes it; GetBool reads a trigger as the
	/// engine does), and Play records the state that it asks for.
	/// </summary>
	public class Animator : Behaviour
	{
		// Kept in lists so that a copied animator (Instantiate) gets its own.
		private List<string> m_Triggers = new List<string>();
		private List<string> m_BoolNames = new List<string>();
		private List<bool> m_BoolValues = new List<bool>();
		private List<string> m_FloatNames = new List<string>();
		private List<float> m_FloatValues = new List<float>();
		private string m_State;
		private float m_StateNormalizedTime;
		private float m_Speed = 1f;

		public Animator()
		{
		}

		public float speed
		{
			get { return m_Speed; }
			set { m_Speed = value; }
		}

		public void SetTrigger(string name)
		{
			if (!m_Triggers.Contains(name))
				m_Triggers.Add(name);
		}

		public void ResetTrigger(string name)
		{
			m_Triggers.Remove(name);
		}

		public void SetBool(string name, bool value)
		{
			int index = m_BoolNames.IndexOf(name);
			if (index < 0)
			{
				m_BoolNames.Add(name);
				m_BoolValues.Add(value);
			}
			else
			{
				m_BoolValues[index] = value;
			}
		}

		/// <summary> The bool, or whether the trigger of that name is set. </summary>
		public bool GetBool(string name)
		{
			int index = m_BoolNames.IndexOf(name);
			if (index >= 0)
				return m_BoolValues[index];
			return m_Triggers.Contains(name);
		}

		public void SetFloat(string name, float value)
		{
			int index = m_FloatNames.IndexOf(name);
			if (index < 0)
			{
				m_FloatNames.Add(name);
				m_FloatValues.Add(value);
			}
			else
			{
				m_FloatValues[index] = value;
			}
		}

		public float GetFloat(string name)
		{
			int index = m_FloatNames.IndexOf(name);
			return index >= 0 ? m_FloatValues[index] : 0f;
		}

		public void Play(string stateName)
		{
			Play(stateName, -1, float.NegativeInfinity);
		}

		public void Play(string stateName, int layer)
		{
			Play(stateName, layer, float.NegativeInfinity);
		}

		/// <summary> Goes to that state (at normalizedTime, or its start when none is given). </summary>
		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_State = stateName;
			m_StateNormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}

		/// <summary> Back to the start: every parameter cleared and no state played. </summary>
		public void Rebind()
		{
			m_Triggers.Clear();
			m_BoolNames.Clear();
			m_BoolValues.Clear();
			m_FloatNames.Clear();
			m_FloatValues.Clear();
			m_State = null;
			m_StateNormalizedTime = 0f;
		}

		/// <summary> The state last played (on any layer: there are no others here). </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(m_State, m_StateNormalizedTime);
		}

		/// <summary> A stable number for a name. </summary>
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint hash = 2166136261;
				foreach (char c in name ?? string.Empty)
				{
					hash ^= c;
					hash *= 16777619;
				}
				return (int)hash;
			}
		}
	}
}
