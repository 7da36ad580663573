/// <summary>Shows ads through GameManager, so removed ads stay removed.</summary>
public class MyAdsManager {

	protected static MyAdsManager instance;

	public static MyAdsManager Instance {
		get {
			if (instance == null) {
				instance = new MyAdsManager();
			}
			return instance;
		}
	}

	public void ShowAds (eMyAdsTypes type){
		if (type == eMyAdsTypes.INTERSTITIAL) {
			GameManager.getGameManager().showInterstitialIfNeeded();
		}
	}
}
