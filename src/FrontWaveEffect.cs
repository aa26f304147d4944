/*
 * Colours the front wave particles from the track's gradient on Start and sets every particle
 * system's emission rate over time to zero.
 */
using UnityEngine;

public class FrontWaveEffect : GameEffect
{
    [Header("Front wave")]
    public ParticleSystem leftParticles;
    public ParticleSystem rightParticles;
    public ParticleSystem middleParticles;

    public void Start()
    {
        SetParticleColor(The.generateTrack.particleGradient);
        foreach (ParticleSystem ps in particleSystems)
        {
            var emission = ps.emission;
            emission.rateOverTime = 0;
        }
    }
}
