using UnityEngine;

/// <summary>
/// An ad service. networkIndex is its place in GameManager.networks; a network that has played a
/// video calls videoCallback with it.
/// </summary>
public abstract class AdvertisingNetwork : MonoBehaviour {

	public int networkIndex;

	public ActionWithInt videoCallback;

	public abstract void initialize ();

	public abstract bool available ();

	public abstract void cacheInterstitial ();

	public abstract bool hasInterstitial ();

	public abstract void showInterstitial ();

	public abstract void cacheVideo ();

	public abstract bool hasVideo ();

	/// <summary>
	/// Returns the index of the network that shows the video.
	/// </summary>
	public abstract int showVideo ();
}
