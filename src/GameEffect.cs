using UnityEngine;

/// <summary>
/// A spawned effect: splashes, explosions, confetti. It removes itself once its particle systems
/// have played and have no live particles left. An effect without particle systems (the coin popup
/// text) stays until whoever made it removes it.
/// </summary>
public class GameEffect : MonoBehaviour
{
	public ParticleSystem[] particleSystems;

	private bool played;

	/// <summary>
	/// Gives every particle system the start colour, e.g. the level's water foam colours.
	/// </summary>
	public void SetParticleColor(ParticleSystem.MinMaxGradient color)
	{
		if (particleSystems == null)
		{
			return;
		}
		foreach (ParticleSystem ps in particleSystems)
		{
			if (ps)
			{
				ParticleSystem.MainModule main = ps.main;
				main.startColor = color;
			}
		}
	}

	protected void LateUpdate()
	{
		if (particleSystems == null || particleSystems.Length == 0)
		{
			return;
		}

		bool alive = false;
		foreach (ParticleSystem ps in particleSystems)
		{
			if (ps && ps.IsAlive(true))
			{
				alive = true;
				break;
			}
		}

		// Only an effect that has played is removed, so one whose particles are started later (the
		// front wave) is not removed before it starts.
		if (alive)
		{
			played = true;
		}
		else if (played)
		{
			Destroy(gameObject);
		}
	}
}
