// Stand-in for the game's Java ad bridge (JavaInf, global namespace): on a phone it asks the Android side
// for an ad; here it only logs the ad asked for.
using UnityEngine;

public static class JavaInf
{
	public static void ShowInterstitialAd(string adId)
	{
		Debug.Log("JavaInf: ShowInterstitialAd " + adId);
	}
}
