/*
 * Scene-wide asset registry reached through The.resources. It holds icon and button sprites, two
 * shaders and a table that maps each boat power type to its icon.
 */
using System;
using UnityEngine;

public class ResourceManager : MonoBehaviour
{
    [Serializable]
    public class BoatPowerDetails
    {
        [HideInInspector]
        public string Name;

        public BoatPower.Type powerType;
        public Sprite icon;
    }

    [Serializable]
    public class Sprites
    {
        [Header("Icons")]
        public Sprite facebookIcon;
        public Sprite facebookButtonIcon;

        public Sprite instagramIcon;
        public Sprite instagramButtonIcon;

        public Sprite twitterIcon;
        public Sprite twitterButtonIcon;

        public Sprite rateIcon;
        public Sprite rateButtonIcon;

        public Sprite gemIcon;
        public Sprite coinIcon;

        public Sprite buttonGreen;
        public Sprite buttonGreenPressed;
        public Sprite buttonBlue;
        public Sprite buttonBluePressed;
    }

    [Serializable]
    public class Shaders
    {
        public Shader standardOpaque;
        public Shader standardTransparent;
    }

    public Sprites sprites;
    public Shaders shaders;

    public BoatPowerDetails[] powers;

    private void Awake()
    {
        The.resources = this;
    }

    /// <summary>
    /// Runs in the editor when values change; outside play mode it copies each entry's powerType
    /// name into Name.
    /// </summary>
    private void OnValidate()
    {
        if(!Application.isPlaying)
        {
            foreach(BoatPowerDetails power in powers)
            {
                power.Name = power.powerType.ToString();
            }
        }
    }
}
