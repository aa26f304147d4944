// Stand-in for the haptics plugins (global namespace): IosTapticFeedback, the taptic engine's impacts and
// notifications, which it writes to the log since this machine has no motor; and the enums of the other
// haptics plugins whose names the game's Vibration class takes (HapticTypes, ImpactTypes,
// Haptic.HapticImpactStyle).
using UnityEngine;

public static class IosTapticFeedback
{
	public enum ImpactFeedback
	{
		Light,
		Medium,
		Heavy
	}

	public enum NotificationFeedback
	{
		Success,
		Warning,
		Error
	}

	public static void Impact(ImpactFeedback feedback)
	{
		Debug.Log("Haptics: impact " + feedback);
	}

	public static void Notification(NotificationFeedback feedback)
	{
		Debug.Log("Haptics: notification " + feedback);
	}
}

public enum HapticTypes
{
	LightImpact,
	MediumImpact,
	HeavyImpact
}

public enum ImpactTypes
{
	ImpactLight,
	ImpactMedium,
	ImpactHeavy
}

public static class Haptic
{
	public enum HapticImpactStyle
	{
		Light,
		Medium,
		Heavy
	}
}
