using UnityEngine;

/// <summary>An ad service; a network that played a video calls videoCallback with networkIndex.</summary>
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

	/// <summary>Returns networkIndex.</summary>
	public abstract int showVideo ();
}
