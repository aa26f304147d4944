// Stand-in for the Unity engine (UnityEngine AudioClip, AudioSource, AudioListener): keep their values and play state; nothing is heard.
using System;

namespace UnityEngine
{
	/// <summary> A sound: a name and a length. </summary>
	public class AudioClip : Object
	{
		private int m_Samples;
		private int m_Channels = 1;
		private int m_Frequency = 44100;

		private AudioClip()
		{
		}

		/// <summary> A clip of lengthSamples samples at frequency a second. </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Samples = Math.Max(0, lengthSamples);
			clip.m_Channels = Math.Max(1, channels);
			clip.m_Frequency = Math.Max(1, frequency);
			return clip;
		}

		/// <summary> Seconds. </summary>
		public float length
		{
			get { return (float)m_Samples / m_Frequency; }
		}
	}

	/// <summary>
	/// A sound player: keeps its clip and settings. Play makes it play until the clip's length has
	/// passed in real time (divided by the pitch) or, when it loops, until Stop; PlayOneShot plays a
	/// clip over it for that clip's length. A source that plays on awake and has a clip plays from the
	/// first time it is used on an active object.
	/// </summary>
	public class AudioSource : Behaviour
	{
		private AudioClip m_Clip;
		private float m_Volume = 1f;
		private float m_Pitch = 1f;
		private bool m_Loop;
		private bool m_Mute;
		private float m_SpatialBlend;
		private bool m_PlayOnAwake = true;
		private float m_MinDistance = 1f;
		private float m_MaxDistance = 500f;
		private bool m_Playing;
		private bool m_Awoken;
		private float m_PlayStarted;
		private float m_OneShotUntil = float.NegativeInfinity;

		public AudioSource()
		{
		}

		public AudioClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		/// <summary> 0..1. </summary>
		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return m_Pitch; }
			set { m_Pitch = value; }
		}

		public bool loop
		{
			get { return m_Loop; }
			set { m_Loop = value; }
		}

		public bool mute
		{
			get { return m_Mute; }
			set { m_Mute = value; }
		}

		/// <summary> 0 (2D) .. 1 (3D). </summary>
		public float spatialBlend
		{
			get { return m_SpatialBlend; }
			set { m_SpatialBlend = Mathf.Clamp01(value); }
		}

		/// <summary> Within this distance a 3D sound is heard at full volume. </summary>
		public float minDistance
		{
			get { return m_MinDistance; }
			set { m_MinDistance = Mathf.Max(0f, value); }
		}

		/// <summary> Beyond this distance a 3D sound fades no further. </summary>
		public float maxDistance
		{
			get { return m_MaxDistance; }
			set { m_MaxDistance = Mathf.Max(0f, value); }
		}

		public bool playOnAwake
		{
			get { return m_PlayOnAwake; }
			set { m_PlayOnAwake = value; }
		}

		private static float Now
		{
			get { return Time.realtimeSinceStartup; }
		}

		/// <summary> The first time the source is used on an active object, it plays its clip if it plays
		/// on awake (the engine's messages go to scripts only). </summary>
		private void Wake()
		{
			if (m_Awoken || gameObject == null || !gameObject.activeInHierarchy)
				return;
			m_Awoken = true;
			if (m_PlayOnAwake && m_Clip != null && !m_Playing)
			{
				m_Playing = true;
				m_PlayStarted = Now;
			}
		}

		public bool isPlaying
		{
			get
			{
				Wake();
				if (Now < m_OneShotUntil)
					return true;
				if (!m_Playing || m_Clip == null)
					return false;
				if (m_Loop)
					return true;
				float speed = Mathf.Max(0.01f, Mathf.Abs(m_Pitch));
				return (Now - m_PlayStarted) * speed < m_Clip.length;
			}
		}

		/// <summary> Plays the clip from its start (nothing without a clip). </summary>
		public void Play()
		{
			m_Awoken = true;
			if (m_Clip == null)
			{
				m_Playing = false;
				return;
			}
			m_Playing = true;
			m_PlayStarted = Now;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null)
				return;
			float speed = Mathf.Max(0.01f, Mathf.Abs(m_Pitch));
			m_OneShotUntil = Mathf.Max(m_OneShotUntil, Now + clip.length / speed);
		}

		public void Stop()
		{
			m_Awoken = true;
			m_Playing = false;
			m_OneShotUntil = float.NegativeInfinity;
		}
	}

	/// <summary> The ears: the overall volume and pause, kept. </summary>
	public class AudioListener : Behaviour
	{
		private static float s_Volume = 1f;
		private static bool s_Pause;

		public AudioListener()
		{
		}

		public static float volume
		{
			get { return s_Volume; }
			set { s_Volume = value; }
		}

		public static bool pause
		{
			get { return s_Pause; }
			set { s_Pause = value; }
		}
	}
}
