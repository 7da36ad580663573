// Stand-in for the Prime31 AdMob Android plugin (ad service): one interstitial slot, shown as a log line.
using System;
using UnityEngine;

public static class AdMobAndroid {
	static bool interstitialLoaded;

	public static void requestInterstital(string interstitialId) {
		// The ad loads at once and the received event fires inside this call, while the plugin
		// fetches the ad and reports later.
		interstitialLoaded = true;
		AdMobAndroidManager.interstitialReceived();
	}

	public static bool isInterstitalReady() { return interstitialLoaded; }

	public static void displayInterstital() {
		if (!interstitialLoaded) return;
		interstitialLoaded = false;
		Debug.Log("Interstitial shown");
		AdMobAndroidManager.interstitialShown();
	}
}

public static class AdMobAndroidManager {
	public static event Action dismissingScreenEvent, leavingApplicationEvent, presentingScreenEvent, receivedAdEvent;
	public static event Action<string> failedToReceiveAdEvent, interstitialFailedToReceiveAdEvent;
	public static event Action interstitialDismissingScreenEvent, interstitialLeavingApplicationEvent,
		interstitialPresentingScreenEvent, interstitialReceivedAdEvent;

	internal static void interstitialReceived() { interstitialReceivedAdEvent?.Invoke(); }

	internal static void interstitialShown() {
		interstitialPresentingScreenEvent?.Invoke();
		interstitialDismissingScreenEvent?.Invoke();
	}
}
