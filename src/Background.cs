using UnityEngine;

/// <summary>
/// The sky behind the track: the camera clears to the level's bottom colour and the gradient
/// material carries its top colour. GenerateTrack sets both for each level and fades them when the
/// sky changes.
/// </summary>
public class Background : MonoBehaviour
{
	public Camera cam;
	public Material skyGradient;

	private void Awake()
	{
		// Registered in Awake, so GenerateTrack's Start finds it.
		The.background = this;
		if (!cam)
		{
			cam = GetComponent<Camera>();
		}
	}
}
