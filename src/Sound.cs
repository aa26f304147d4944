/*
 * Keeps the game's audio clips, grouped under Inspector headers for general, physics, collectible
 * and UI sounds. On Awake it stores itself in The.sound, and other code reaches the clips through
 * that shared reference.
 */
using System.Xml.Schema;
using UnityEngine;

public class Sound : MonoBehaviour
{
    public AudioClip[] drownSounds;

    public AudioClip[] flips;
    public AudioClip perfectSound;
    public AudioClip waterSound;
    public AudioClip midAir;
    public AudioClip[] upgradeSounds;
    public AudioClip takeOff;
    public AudioClip jumpRamp;
    public AudioClip[] boostStartSounds;
    public AudioClip getCrown;
    public AudioClip loseCrown;

    [Header("Physics")]
    public AudioClip[] touchWaterSounds;
    public AudioClip[] impactSounds;
    public AudioClip[] impactOtherSounds;
    public AudioClip[] crashSounds;

    [Header("Collectibles")]
    public AudioClip coinCollect;
    public AudioClip fuelCollect;
    public AudioClip luckyFindCollect;

    [Header("UI")]
    public AudioClip challengeCompletedPopup;
    public AudioClip confettiBurst;
    public AudioClip coinExplosion;
    public AudioClip click;
    public AudioClip popup;
    public AudioClip coinCount;
    public AudioClip socialUnlock;

    private void Awake()
    {
        // Awake runs before any Start in the scene, so the reference is set before other
        // components use it in Start. A second Sound would overwrite it.
        The.sound = this;
    }
}
