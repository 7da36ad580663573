/*
 * Adapts an Android AdMob plugin to the AdvertisingNetwork interface for interstitial ads only.
 * The interstitial members forward to static AdMobAndroid calls keyed by interstitialId, and the
 * video members report that no video is available and do nothing. The component subscribes to the
 * plugin's banner and interstitial events in OnEnable and unsubscribes in OnDisable. Every handler
 * only writes a log line, so callers learn whether an ad is ready by polling hasInterstitial.
 */
using UnityEngine;

public class AdmobNetwork : AdvertisingNetwork {

	/// <summary>
	/// Ad unit id sent with each interstitial request; it must be set before cacheInterstitial
	/// runs.
	/// </summary>
	public string interstitialId;

	public override void initialize ()
	{

	}

	protected void onVideoWatched (){
	}

	public override bool available ()
	{
		// Reports the network as usable in every case; whether an ad can actually be shown is
		// decided by hasInterstitial.
		return true;
	}

	public override void cacheInterstitial ()
	{
		// This only starts a load. Success or failure arrives through the interstitial events
		// below, which just log, so callers must poll hasInterstitial to know when the ad is
		// ready.
		AdMobAndroid.requestInterstital (interstitialId);
	}

	public override bool hasInterstitial ()
	{
		return AdMobAndroid.isInterstitalReady ();
	}


	public override void showInterstitial ()
	{
		Debug.Log ("Admob interstital");
		AdMobAndroid.displayInterstital ();
	}

	public override void cacheVideo ()
	{

	}

	public override bool hasVideo ()
	{
		return false;
	}
	
	/// <summary>
	/// No video is played; the method only returns networkIndex.
	/// </summary>
	public override int showVideo (){
		return networkIndex;
	}



	/// <summary>
	/// The plugin events are static, so each handler added here keeps this instance referenced and
	/// called until OnDisable removes it.
	/// </summary>
	private void OnEnable(){
		
		// Listen to all impression-related events
		AdMobAndroidManager.dismissingScreenEvent += dismissingScreenEvent;
		AdMobAndroidManager.failedToReceiveAdEvent += failedToReceiveAdEvent;
		AdMobAndroidManager.leavingApplicationEvent += leavingApplicationEvent;
		AdMobAndroidManager.presentingScreenEvent += presentingScreenEvent;
		AdMobAndroidManager.receivedAdEvent += receivedAdEvent;

		AdMobAndroidManager.interstitialDismissingScreenEvent += interstitialDismissingScreenEvent;
		AdMobAndroidManager.interstitialFailedToReceiveAdEvent += interstitialFailedToReceiveAdEvent;
		AdMobAndroidManager.interstitialLeavingApplicationEvent += interstitialLeavingApplicationEvent;
		AdMobAndroidManager.interstitialPresentingScreenEvent += interstitialPresentingScreenEvent;
		AdMobAndroidManager.interstitialReceivedAdEvent += interstitialReceivedAdEvent;
	}


	/// <summary>
	/// Each removal mirrors one subscription in OnEnable. A handler left out here would still fire
	/// after the component is disabled.
	/// </summary>
	private void OnDisable(){
		// Remove all event handlers
		AdMobAndroidManager.dismissingScreenEvent -= dismissingScreenEvent;
		AdMobAndroidManager.failedToReceiveAdEvent -= failedToReceiveAdEvent;
		AdMobAndroidManager.leavingApplicationEvent -= leavingApplicationEvent;
		AdMobAndroidManager.presentingScreenEvent -= presentingScreenEvent;
		AdMobAndroidManager.receivedAdEvent -= receivedAdEvent;
		
		AdMobAndroidManager.interstitialDismissingScreenEvent -= interstitialDismissingScreenEvent;
		AdMobAndroidManager.interstitialFailedToReceiveAdEvent -= interstitialFailedToReceiveAdEvent;
		AdMobAndroidManager.interstitialLeavingApplicationEvent -= interstitialLeavingApplicationEvent;
		AdMobAndroidManager.interstitialPresentingScreenEvent -= interstitialPresentingScreenEvent;
		AdMobAndroidManager.interstitialReceivedAdEvent -= interstitialReceivedAdEvent;
	}
	
	private void dismissingScreenEvent()
	{
		Debug.Log( "dismissingScreenEvent" );
	}
	
	
	private void failedToReceiveAdEvent( string error )
	{
		Debug.Log( "failedToReceiveAdEvent: " + error );
	}
	
	
	private void leavingApplicationEvent()
	{
		Debug.Log( "leavingApplicationEvent" );
	}
	
	
	private void presentingScreenEvent()
	{
		Debug.Log( "presentingScreenEvent" );
	}
	
	
	private void receivedAdEvent()
	{
		Debug.Log( "receivedAdEvent" );
	}
	
	
	private void interstitialDismissingScreenEvent()
	{
		Debug.Log( "interstitialDismissingScreenEvent" );
	}
	
	
	private void interstitialFailedToReceiveAdEvent( string error )
	{
		Debug.Log( "interstitialFailedToReceiveAdEvent: "  + error );
	}
	
	
	private void interstitialLeavingApplicationEvent()
	{
		Debug.Log( "interstitialLeavingApplicationEvent" );
	}
	
	
	private void interstitialPresentingScreenEvent()
	{
		Debug.Log( "interstitialPresentingScreenEvent" );
	}
	private void interstitialReceivedAdEvent()
	{
		Debug.Log( "interstitialReceivedAdEvent" );
	}

}
