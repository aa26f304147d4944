using UnityEngine;

/// <summary>
/// A sound the game controls through its volume: the AudioSource gets that volume while the sound
/// option is on and silence while it is off. Audio.PlayClip makes one for each one-shot sound; the
/// boats' engine, water and mid-air loops carry one each.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class GameSound : MonoBehaviour
{
	public AudioSource source;

	[Range(0f, 1f)]
	public float volume = 1f;

	private void Awake()
	{
		if (!source)
		{
			source = GetComponent<AudioSource>();
		}
		ApplyVolume();
	}

	private void LateUpdate()
	{
		// Applied after every Update, so volume changes made this frame, and the sound option, are
		// heard at once.
		ApplyVolume();
	}

	private void ApplyVolume()
	{
		if (source)
		{
			source.volume = Audio.enabled ? volume : 0f;
		}
	}
}
