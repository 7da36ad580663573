/// <summary>
/// Lists ad kinds, and INTERSTITIAL is the only one that MyAdsManager.ShowAds acts on.
/// </summary>
public enum eMyAdsTypes {
	INTERSTITIAL
}
