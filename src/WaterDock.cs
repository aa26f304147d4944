using UnityEngine;

/// <summary>
/// The dock that a level places beside the player at the start. Like the clouds and items, it is
/// removed once the camera has passed it.
/// </summary>
public class WaterDock : MonoBehaviour
{
	private void LateUpdate()
	{
		if (The.gameCamera && transform.position.z < The.gameCamera.transform.position.z)
		{
			Destroy(gameObject);
		}
	}
}
