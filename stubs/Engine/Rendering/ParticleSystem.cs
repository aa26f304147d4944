// Stand-in for the Unity engine (UnityEngine.ParticleSystem and its modules): keeps its settings and its play state; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemCurveMode
	{
		Constant = 0,
		Curve = 1,
		TwoCurves = 2,
		TwoConstants = 3
	}

	public enum ParticleSystemGradientMode
	{
		Color = 0,
		Gradient = 1,
		TwoColors = 2,
		TwoGradients = 3,
		RandomColor = 4
	}

	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear = 0,
		StopEmitting = 1
	}

	/// <summary>
	/// A particle system. The modules (main, emission) are views that write through to their system,
	/// as in the engine. Play starts it (and, by default, the systems below it); a non-looping system
	/// stops on its own once its duration has passed (scaled game time). particleCount counts the
	/// particles that would be alive: those given by Emit and those the emission rate gives while it
	/// emits, each living startLifetime seconds, at most maxParticles. A system that plays on awake
	/// starts the first time it is used on an active object.
	/// </summary>
	public class ParticleSystem : Component
	{
		private enum State
		{
			Stopped,
			Playing,
			Paused
		}

		// main module
		private float m_Duration = 5f;
		private bool m_Loop = true;
		private bool m_PlayOnAwake = true;
		private MinMaxCurve m_StartLifetime = new MinMaxCurve(5f);
		private MinMaxCurve m_StartSpeed = new MinMaxCurve(5f);
		private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
		private Transform m_CustomSimulationSpace;
		private int m_MaxParticles = 1000;

		// emission module
		private bool m_EmissionEnabled = true;
		private MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);

		// play state (times are Time.time)
		private State m_State = State.Stopped;
		private float m_StartTime;
		private float m_PauseTime;
		private float m_EmitFrom;
		private float m_EmitUntil;
		private bool m_EmitStopped = true;
		private bool m_Awoken;
		private List<float> m_BurstTimes = new List<float>();
		private List<int> m_BurstCounts = new List<int>();

		public ParticleSystem()
		{
		}

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		public EmissionModule emission
		{
			get { return new EmissionModule(this); }
		}

		private float Now
		{
			get
			{
				Wake();
				return m_State == State.Paused ? m_PauseTime : Time.time;
			}
		}

		/// <summary> The first time the system is used on an active object, it plays if it plays on awake
		/// (the engine sends no messages to a ParticleSystem, which is no script). </summary>
		private void Wake()
		{
			if (m_Awoken || gameObject == null || !gameObject.activeInHierarchy)
				return;
			m_Awoken = true;
			if (m_PlayOnAwake && m_State == State.Stopped)
				PlaySelf();
		}

		/// <summary> Seconds since it started playing (paused time left out). </summary>
		public float time
		{
			get { return m_State == State.Stopped ? 0f : Now - m_StartTime; }
		}

		private bool Finished
		{
			get { return !m_Loop && Now - m_StartTime >= m_Duration; }
		}

		public bool isPlaying
		{
			get
			{
				Wake();
				return m_State == State.Playing && !Finished;
			}
		}

		public bool isPaused
		{
			get
			{
				Wake();
				return m_State == State.Paused;
			}
		}

		/// <summary> The particles alive now. </summary>
		public int particleCount
		{
			get
			{
				float now = Now;
				float lifetime = m_StartLifetime.AverageValue;
				float count = 0f;
				for (int i = 0; i < m_BurstTimes.Count; i++)
				{
					if (now - m_BurstTimes[i] < lifetime)
						count += m_BurstCounts[i];
				}
				if (m_EmissionEnabled)
				{
					float until = m_EmitStopped ? m_EmitUntil : now;
					if (!m_Loop)
						until = Mathf.Min(until, m_StartTime + m_Duration);
					float from = Mathf.Max(m_EmitFrom, now - lifetime);
					if (until > from)
						count += m_RateOverTime.AverageValue * (until - from);
				}
				return (int)Mathf.Min(count, m_MaxParticles);
			}
		}

		/// <summary> Still playing or paused, or with particles alive (here or, withChildren, below). </summary>
		public bool IsAlive()
		{
			return IsAlive(true);
		}

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				if (system.isPlaying || system.isPaused || system.particleCount > 0)
					return true;
			}
			return false;
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				system.PlaySelf();
		}

		public void Stop()
		{
			Stop(true, ParticleSystemStopBehavior.StopEmitting);
		}

		public void Stop(bool withChildren)
		{
			Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
		}

		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.StopSelf();
				if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
					system.ClearSelf();
			}
		}

		public void Pause()
		{
			Pause(true);
		}

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				if (system.m_State == State.Playing && !system.Finished)
				{
					system.m_PauseTime = Time.time;
					system.m_State = State.Paused;
				}
			}
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				system.ClearSelf();
		}

		/// <summary> Sends out count particles now, playing or not. </summary>
		public void Emit(int count)
		{
			if (count <= 0)
				return;
			m_BurstTimes.Add(Now);
			m_BurstCounts.Add(count);
		}

		private List<ParticleSystem> Systems(bool withChildren)
		{
			List<ParticleSystem> systems = new List<ParticleSystem>();
			if (withChildren)
				systems.AddRange(GetComponentsInChildren<ParticleSystem>());
			if (!systems.Contains(this))
				systems.Insert(0, this);
			return systems;
		}

		private void PlaySelf()
		{
			m_Awoken = true;
			if (m_State == State.Paused)
			{
				// Resumes: every time moves on by the pause, so nothing aged meanwhile.
				float pause = Time.time - m_PauseTime;
				m_StartTime += pause;
				m_EmitFrom += pause;
				for (int i = 0; i < m_BurstTimes.Count; i++)
					m_BurstTimes[i] += pause;
				m_State = State.Playing;
				return;
			}
			if (isPlaying)
				return;
			m_State = State.Playing;
			m_StartTime = Time.time;
			m_EmitFrom = m_StartTime;
			m_EmitStopped = false;
		}

		private void StopSelf()
		{
			Wake();
			if (m_State == State.Stopped)
				return;
			m_EmitUntil = Now;
			m_EmitStopped = true;
			m_State = State.Stopped;
		}

		private void ClearSelf()
		{
			m_BurstTimes.Clear();
			m_BurstCounts.Clear();
			m_EmitFrom = Now;
			if (m_EmitStopped)
				m_EmitUntil = m_EmitFrom;
		}

		/// <summary> The main settings, written through to the system. </summary>
		public struct MainModule
		{
			private readonly ParticleSystem m_ParticleSystem;

			internal MainModule(ParticleSystem particleSystem)
			{
				m_ParticleSystem = particleSystem;
			}

			public float duration
			{
				get { return m_ParticleSystem.m_Duration; }
				set { m_ParticleSystem.m_Duration = value; }
			}

			public bool loop
			{
				get { return m_ParticleSystem.m_Loop; }
				set { m_ParticleSystem.m_Loop = value; }
			}

			public bool playOnAwake
			{
				get { return m_ParticleSystem.m_PlayOnAwake; }
				set { m_ParticleSystem.m_PlayOnAwake = value; }
			}

			public MinMaxCurve startLifetime
			{
				get { return m_ParticleSystem.m_StartLifetime; }
				set { m_ParticleSystem.m_StartLifetime = value; }
			}

			public MinMaxCurve startSpeed
			{
				get { return m_ParticleSystem.m_StartSpeed; }
				set { m_ParticleSystem.m_StartSpeed = value; }
			}

			public MinMaxGradient startColor
			{
				get { return m_ParticleSystem.m_StartColor; }
				set { m_ParticleSystem.m_StartColor = value; }
			}

			public Transform customSimulationSpace
			{
				get { return m_ParticleSystem.m_CustomSimulationSpace; }
				set { m_ParticleSystem.m_CustomSimulationSpace = value; }
			}

			public int maxParticles
			{
				get { return m_ParticleSystem.m_MaxParticles; }
				set { m_ParticleSystem.m_MaxParticles = Math.Max(0, value); }
			}
		}

		/// <summary> The emission settings, written through to the system. </summary>
		public struct EmissionModule
		{
			private readonly ParticleSystem m_ParticleSystem;

			internal EmissionModule(ParticleSystem particleSystem)
			{
				m_ParticleSystem = particleSystem;
			}

			public bool enabled
			{
				get { return m_ParticleSystem.m_EmissionEnabled; }
				set { m_ParticleSystem.m_EmissionEnabled = value; }
			}

			/// <summary> Particles a second. </summary>
			public MinMaxCurve rateOverTime
			{
				get { return m_ParticleSystem.m_RateOverTime; }
				set { m_ParticleSystem.m_RateOverTime = value; }
			}
		}

		/// <summary> A value that is one constant or a random one between two. </summary>
		[Serializable]
		public struct MinMaxCurve
		{
			private ParticleSystemCurveMode m_Mode;
			private float m_ConstantMin;
			private float m_ConstantMax;

			public MinMaxCurve(float constant)
			{
				m_Mode = ParticleSystemCurveMode.Constant;
				m_ConstantMin = 0f;
				m_ConstantMax = constant;
			}

			public MinMaxCurve(float min, float max)
			{
				m_Mode = ParticleSystemCurveMode.TwoConstants;
				m_ConstantMin = min;
				m_ConstantMax = max;
			}

			public float constant
			{
				get { return m_ConstantMax; }
				set { m_ConstantMax = value; }
			}

			/// <summary> The constant, or the middle of the two. </summary>
			internal float AverageValue
			{
				get { return m_Mode == ParticleSystemCurveMode.TwoConstants ? (m_ConstantMin + m_ConstantMax) * 0.5f : m_ConstantMax; }
			}

			public static implicit operator MinMaxCurve(float constant)
			{
				return new MinMaxCurve(constant);
			}
		}

		/// <summary> A colour that is one colour or a random one between two. </summary>
		[Serializable]
		public struct MinMaxGradient
		{
			private ParticleSystemGradientMode m_Mode;
			private Color m_ColorMin;
			private Color m_ColorMax;

			public MinMaxGradient(Color color)
			{
				m_Mode = ParticleSystemGradientMode.Color;
				m_ColorMin = Color.black;
				m_ColorMax = color;
			}

			public MinMaxGradient(Color min, Color max)
			{
				m_Mode = ParticleSystemGradientMode.TwoColors;
				m_ColorMin = min;
				m_ColorMax = max;
			}

			public Color color
			{
				get { return m_ColorMax; }
				set { m_ColorMax = value; }
			}

			public static implicit operator MinMaxGradient(Color color)
			{
				return new MinMaxGradient(color);
			}
		}
	}
}
