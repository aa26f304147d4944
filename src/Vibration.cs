using UnityEngine;

/// <summary>
/// Haptic feedback, passed to the taptic plugin. Every form does nothing while isEnabled is off (the
/// options toggle, kept across starts by Rennotra.Prefs).
/// </summary>
public static class Vibration
{
	public static bool isEnabled = true;

	/// <summary> Real time of the last impact, for the calls that may not interrupt it. </summary>
	static float lastImpactTime = -1f;
	/// <summary> How long an impact is felt; a call with interrupt off is dropped within it. </summary>
	const float impactLength = 0.1f;

	/// <summary> A medium impact. </summary>
	public static void Impact()
	{
		Impact(1);
	}

	/// <summary>
	/// Strength 0 is light, 1 medium, 2 heavy (out of range is clamped). With interrupt off, as for the
	/// rapid ones (coins, scroll ticks), the impact is dropped while the last one is still felt.
	/// </summary>
	public static void Impact(int strength, bool interrupt = true)
	{
		switch (Mathf.Clamp(strength, 0, 2))
		{
			case 0:
				Send(IosTapticFeedback.ImpactFeedback.Light, interrupt);
				break;
			case 1:
				Send(IosTapticFeedback.ImpactFeedback.Medium, interrupt);
				break;
			default:
				Send(IosTapticFeedback.ImpactFeedback.Heavy, interrupt);
				break;
		}
	}

	public static void Impact(ImpactTypes type, bool interrupt = true)
	{
		switch (type)
		{
			case ImpactTypes.ImpactLight:
				Send(IosTapticFeedback.ImpactFeedback.Light, interrupt);
				break;
			case ImpactTypes.ImpactMedium:
				Send(IosTapticFeedback.ImpactFeedback.Medium, interrupt);
				break;
			default:
				Send(IosTapticFeedback.ImpactFeedback.Heavy, interrupt);
				break;
		}
	}

	public static void Impact(HapticTypes type)
	{
		switch (type)
		{
			case HapticTypes.LightImpact:
				Send(IosTapticFeedback.ImpactFeedback.Light, true);
				break;
			case HapticTypes.MediumImpact:
				Send(IosTapticFeedback.ImpactFeedback.Medium, true);
				break;
			default:
				Send(IosTapticFeedback.ImpactFeedback.Heavy, true);
				break;
		}
	}

	public static void Impact(Haptic.HapticImpactStyle style)
	{
		switch (style)
		{
			case Haptic.HapticImpactStyle.Light:
				Send(IosTapticFeedback.ImpactFeedback.Light, true);
				break;
			case Haptic.HapticImpactStyle.Medium:
				Send(IosTapticFeedback.ImpactFeedback.Medium, true);
				break;
			default:
				Send(IosTapticFeedback.ImpactFeedback.Heavy, true);
				break;
		}
	}

	public static void Notification(IosTapticFeedback.NotificationFeedback type)
	{
		if (!isEnabled)
			return;
		lastImpactTime = Time.realtimeSinceStartup;
		IosTapticFeedback.Notification(type);
	}

	static void Send(IosTapticFeedback.ImpactFeedback feedback, bool interrupt)
	{
		if (!isEnabled)
			return;
		float now = Time.realtimeSinceStartup;
		// A clock behind the last impact (a new start) lets the impact through.
		if (!interrupt && lastImpactTime >= 0f && now >= lastImpactTime && now - lastImpactTime < impactLength)
			return;
		lastImpactTime = now;
		IosTapticFeedback.Impact(feedback);
	}
}
