/*
 * Links a box collider to its track piece; Reset fills owner from parents.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TrackPieceCollider : MonoBehaviour
{
	public TrackScript owner;

	private void Reset()
	{
		owner = GetComponentInParent<TrackScript>();
	}
}
