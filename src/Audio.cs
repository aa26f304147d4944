using UnityEngine;

/// <summary>
/// Plays one-shot sounds. Each sound gets its own object with an AudioSource and a GameSound, which
/// is removed when the clip has played. Nothing plays while the sound option is off.
/// </summary>
public static class Audio
{
	/// <summary>
	/// The sound option. Kept across starts by Rennotra.Prefs; GameSound mutes looping sounds when
	/// it is off.
	/// </summary>
	public static bool enabled = true;

	/// <summary>
	/// A sound without position (spatial blend 0), such as a button click.
	/// </summary>
	public static GameSound PlayClip(AudioClip clip, float volume = 1f)
	{
		return PlayClipAt(clip, Vector3.zero, volume, 0f);
	}

	/// <summary>
	/// Picks one of the clips at random, so repeated hits do not all sound the same.
	/// </summary>
	public static GameSound PlayClipAt(AudioClip[] clips, Vector3 position, float volume, float spatialBlend, bool randomPitch = false)
	{
		if (clips == null || clips.Length == 0)
		{
			return null;
		}
		return PlayClipAt(clips[Random.Range(0, clips.Length)], position, volume, spatialBlend, randomPitch);
	}

	/// <summary>
	/// Returns null when the sound option is off or the clip is missing, so callers check the result
	/// before they change the source.
	/// </summary>
	public static GameSound PlayClipAt(AudioClip clip, Vector3 position, float volume, float spatialBlend, bool randomPitch = false)
	{
		if (!enabled || clip == null)
		{
			return null;
		}

		GameObject holder = new GameObject("Sound " + clip.name);
		holder.transform.position = position;

		AudioSource source = holder.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.spatialBlend = spatialBlend;
		// A pitch between 0.9 and 1.1 varies sounds that are heard often.
		if (randomPitch)
		{
			source.pitch = Random.Range(0.9f, 1.1f);
		}

		GameSound sound = holder.AddComponent<GameSound>();
		sound.source = source;
		sound.volume = volume;

		source.Play();
		// A lower pitch plays the clip for longer, so the object lives for the clip's length divided
		// by the pitch.
		Object.Destroy(holder, clip.length / Mathf.Max(0.01f, source.pitch) + 0.1f);
		return sound;
	}
}
