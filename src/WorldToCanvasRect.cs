using UnityEngine;

/// <summary>
/// Keeps a UI element over a point of the world: the game camera's screen point of vectorTarget
/// is placed on the canvas, e.g. the "+coins" popup over the player.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class WorldToCanvasRect : MonoBehaviour
{
	public Vector3 vectorTarget;

	private RectTransform rectTransform;
	private Canvas canvas;

	private void LateUpdate()
	{
		Refresh();
	}

	/// <summary>
	/// Places the element now, so a popup shown this frame starts in the right place.
	/// </summary>
	public void Refresh()
	{
		if (!rectTransform)
		{
			rectTransform = GetComponent<RectTransform>();
		}
		if (!canvas)
		{
			canvas = GetComponentInParent<Canvas>();
		}
		Camera cam = The.gameCamera ? The.gameCamera.cam : Camera.main;
		if (!canvas || !cam || Screen.width <= 0 || Screen.height <= 0)
		{
			return;
		}

		// The screen point as a fraction of the screen is the same fraction of the canvas rect:
		// the middle of the screen is the middle of the canvas.
		RectTransform canvasRect = (RectTransform)canvas.transform;
		Vector3 screenPoint = cam.WorldToScreenPoint(vectorTarget);
		Rect area = canvasRect.rect;
		Vector3 canvasPoint = new Vector3(area.xMin + area.width * screenPoint.x / Screen.width, area.yMin + area.height * screenPoint.y / Screen.height, 0f);
		rectTransform.position = canvasRect.TransformPoint(canvasPoint);
	}
}
