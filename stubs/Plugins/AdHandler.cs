// Stands in for the ad network's plug-in: a plain stand-in, not that code.
using UnityEngine;

public static class AdHandler {
	public static bool initialised, bannerShowing, interstitialReady;
	public static int interstitialsShown;

	public static void init(bool x) {
		initialised = true;
		Debug.Log("AdHandler: initialised");
	}

	public static void showAdvert(bool a, bool b) {
		bannerShowing = true;
		Debug.Log("AdHandler: banner shown");
	}

	public static void hideAdvert() {
		bannerShowing = false;
		Debug.Log("AdHandler: banner hidden");
	}

	public static void showInterstitial(bool x) {
		interstitialReady = true;
		Debug.Log("AdHandler: interstitial loaded");
	}

	public static void showInterstitialIfReady() {
		if (!interstitialReady) {
			Debug.Log("AdHandler: no interstitial ready");
			return;
		}
		interstitialReady = false;
		interstitialsShown++;
		Debug.Log("AdHandler: interstitial shown");
	}
}
