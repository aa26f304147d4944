/*
 * Destroys the segment once its end point is behind the camera, and raises its detail holder into
 * place as the camera approaches the start point, then marks its renderers static.
 */
using UnityEngine;

public class TrackSegment : MonoBehaviour
{
	public Transform startPoint;
	public Transform endPoint;
	public float farDistance = 180f;
	public float nearDistance = 110f;
	public Transform detailHolder;
	public float detailMinHeight = -7f;
	private bool detailsRisen = false;


	void LateUpdate()
	{
		if (endPoint) {
			if (endPoint.position.z < The.gameCamera.transform.position.z)
				Destroy(gameObject);
		}

		if (startPoint && detailHolder) {
			if (!detailsRisen) {
				float farDist = startPoint.position.z - farDistance;
				float nearDist = startPoint.position.z - nearDistance;
				float mainPos = The.gameCamera.transform.position.z;

				if (farDist < mainPos) {
					// 1 at farDistance, 0 at nearDistance; with start at 200 and the defaults, a
					// camera at 55 gives 0.5, offset curve(0.5) × −7 on local z.
					float distProgress = Mathf.InverseLerp(nearDist, farDist, mainPos);
					float passedDistance = The.generateTrack.objectAppearCurve.Evaluate(distProgress) * detailMinHeight;

					detailHolder.localPosition = new Vector3(0f, 0f, passedDistance);
					detailHolder.gameObject.SetActive(true);
					if (distProgress <= 0f) {
						detailsRisen = true;

						MeshRenderer[] mr = transform.GetComponentsInChildren<MeshRenderer>();
						foreach (var item in mr) {
							item.gameObject.isStatic = true;
						}
					}
				} else {
					detailHolder.gameObject.SetActive(false);
				}
			}
		}
	}
}
