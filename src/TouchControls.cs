using UnityEngine.EventSystems;

/// <summary>
/// Touch helpers for steering.
/// </summary>
public static class TouchControls
{
	/// <summary>
	/// True while the touch is over a UI element, so a tap on a button does not also steer the boat.
	/// </summary>
	public static bool IsPointerBlocked()
	{
		return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
	}
}
