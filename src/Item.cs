/*
 * A pickup that is collected when the player comes within radius of it. Collecting spawns the
 * collect effect at the graphics and destroys the object. The item also swaps between a low and a
 * high detail mesh depending on how far ahead of the camera it is. It destroys itself once it
 * falls behind the camera.
 */
using UnityEngine;

public class Item : MonoBehaviour {
	public float radius = 1.0f;
	public GameEffect collectEffect;
	internal bool distanceCollecting;
	public Transform graphicsHolder;

	public MeshFilter filter;
	public Mesh lowDetailMesh;
	public Mesh highDetailMesh;
	internal DetailMode detailMode;
	
	void FixedUpdate () {
		// Collection is by distance to the player, not by collider; distanceCollecting suppresses
		// this check, and is set here so that the item is collected once.
		if(!distanceCollecting && Vector3.Distance (transform.position, The.player.transform.position) < radius) {
			distanceCollecting = true;
			Collect ();
		}

		if(filter && lowDetailMesh && highDetailMesh) {
			// Anything more than 32 units ahead of the camera in z gets the low mesh. For example,
			// with the camera at z=10, an item at z=50 is Low and one at z=40 is High.
			if(transform.position.z > The.gameCamera.transform.position.z + 32) {
				SwitchDetailMode(DetailMode.Low);
			}
			else {
				SwitchDetailMode(DetailMode.High);
			}
		}

		// This runs whether or not the item was collected, so passed items are cleaned up.
		if(transform.position.z < The.gameCamera.transform.position.z) {
			Destroy (gameObject);
		}
	}

	internal void SwitchDetailMode(DetailMode targetMode) {
		if(!filter || !lowDetailMesh || !highDetailMesh) {
			return;
		}

		// Returning on an unchanged mode avoids reassigning sharedMesh on every physics step.
		if(targetMode == detailMode) {
			return;
		}

		detailMode = targetMode;

		switch (detailMode) {
		case DetailMode.High:
			filter.sharedMesh = highDetailMesh;
			break;
		case DetailMode.Low:
			filter.sharedMesh = lowDetailMesh;
			break;
		}

	}

	/// <summary>
	/// Subclasses can override this. The effect appears at graphicsHolder when it is set, and
	/// otherwise at the item's own transform.
	/// </summary>
	public virtual void Collect() {
		Vector3 pos = transform.position;
		Quaternion rot = transform.rotation;


		if(graphicsHolder) {
			pos = graphicsHolder.position;
			rot = graphicsHolder.rotation;
		}

		if (collectEffect) {
			Instantiate(collectEffect, pos, rot);
		}
		Destroy(gameObject);
	}
}
