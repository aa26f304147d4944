// Stand-in for the small native device plugins (global namespace): Device.IsIpad (this is no iPad),
// MobileUtility.CheckFacebook/CheckInstagram/CheckTwitter (no other app is installed, so the game opens
// the web pages) and NativePopups.ShowMessagePopup (a system popup, written to the log).
using UnityEngine;

public static class Device
{
	public static bool IsIpad()
	{
		return false;
	}
}

public static class MobileUtility
{
	public static bool CheckFacebook()
	{
		return false;
	}

	public static bool CheckInstagram()
	{
		return false;
	}

	public static bool CheckTwitter()
	{
		return false;
	}
}

public static class NativePopups
{
	public static void ShowMessagePopup(string title, string message)
	{
		Debug.Log("NativePopups: [" + title + "] " + message);
	}
}
