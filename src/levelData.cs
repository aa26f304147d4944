/*
 * An asset, created from the asset menu, that holds one level's settings. These are its
 * environment and track pieces, length, and prefabs for docks, ramps, clouds and racers. It also
 * holds sky gradient and water colors, foam particle colors, and the obstacle material and meshes.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Level data")]
public class levelData : ScriptableObject {
    public TrackScript environment;

    public TrackScript[] levelTrackPieces;

    public int length;

    [Header("Prefabs")]
    public WaterDock dock;

    public JumpRamp ramp;
    public Cloud[] clouds;
    public ShipSkin[] regularRacers;
    public ShipSkin bossRacer;
    public Material waterMaterial;


    public Color GradientTopColor = Color.blue;
    public Color GradientBotColor = Color.white;

    /// <summary>
    /// The default is 7.5 units, written as 15f/2.
    /// </summary>
    public float tileLength = 15f/2;

    [Header("Water")]
    public Color waterColor = Color.blue;
    public Color foamColor = Color.cyan;
    public Color shoreFoamColor = Color.white;
    
    [Header("Foam Particles")]

    public Color ParticleColor1 = new Color(0.78f, 0.91f, 1f);
    public Color ParticleColor2 = new Color(0.93f, 0.97f, 1f);

    [Header("Obstacle models")]
    public Material obstacleMaterial;
    public Mesh barrel;
    public Mesh bigBouy;
    public Mesh pole;
    public Mesh net;

    public Mesh smallTriangleBouy;
    public Mesh smallRoundBouy;

}
