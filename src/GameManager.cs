/*
 * Holds the scene's level, chopper and landing prefabs and its in-app product list. It keeps the
 * player's progress, money, unlocks and settings in PlayerPrefs, reading them on each call instead
 * of caching them. A static instance set in Awake gives other scripts access. Ad calls go to the
 * configured networks in array order, and purchases and restores run through GoogleIAB events
 * subscribed in OnEnable. Scores and achievements go to Google Play Games, using leaderboard ids
 * taken from the level prefabs.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;

/// <summary>The scene's prefabs and products; keeps the player's progress in PlayerPrefs.</summary>
public class GameManager : MonoBehaviour {

	public GameObject[] levels;

	public GameObject endlessLevel;

	public GameObject raceLevel;

	public GameObject[] choppers;

	/// <summary>Race choppers: 0 for the local player, 1 for the opponent.</summary>
	public GameObject[] multiplayerChoppers;

	public GameObject landing;

	/// <summary>Index 0 is the remove-ads product (value 0).</summary>
	public List<ProductToBuy> products = new List<ProductToBuy>();

	public string inAppsKey;

	public AdvertisingNetwork[] networks;

	/// <summary>In the order of AchievementId.</summary>
	public string[] achievementIds;

	public string shareUrl = "https://twitter.com/intent/tweet?text=";

	public int currentLevelIndex;

	public bool everyplayActive;

	public bool adsActive;

	/// <summary>
	/// Set in Awake; getGameManager returns null before that and the last awakened instance
	/// afterwards.
	/// </summary>
	protected static GameManager instance;

	protected LevelType currentLevelType = LevelType.NORMAL;

	protected GameType gameType = GameType.CHAPTER;

	protected bool inApps;

	/// <summary>
	/// Callbacks from the latest initInApps, purchaseProduct or restoreTransactions call. Each new
	/// call replaces the previous ones, so events are answered with the latest callbacks only.
	/// </summary>
	protected Action onInAppsReady, onPurchaseFailed, onRestoreDone, onNothingToRestore;

	protected ActionWithInt onPurchased, onRestored;

	void Awake (){
		instance = this;
		// When nothing is saved yet, ads and recording default to on and the level to 0.
		adsActive = PlayerPrefs.GetInt("ads", 1) == 1;
		everyplayActive = PlayerPrefs.GetInt("recording", 1) == 1;
		currentLevelIndex = PlayerPrefs.GetInt("level", 0);
	}

	void OnEnable (){
		// OnDisable removes the same handlers, so events stop reaching a disabled manager.
		GoogleIABManager.billingSupportedEvent += billingSupported;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += purchaseFailed;
		GoogleIABManager.queryInventorySucceededEvent += inventoryReceived;
	}

	void OnDisable (){
		GoogleIABManager.billingSupportedEvent -= billingSupported;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailed;
		GoogleIABManager.queryInventorySucceededEvent -= inventoryReceived;
	}

	public static GameManager getGameManager (){
		return instance;
	}

	public static void SetLayerRecursively (GameObject obj, int layer){
		obj.layer = layer;
		// Iterating a Transform yields its direct children; the recursion covers the whole
		// hierarchy.
		foreach (Transform child in obj.transform) {
			SetLayerRecursively(child.gameObject, layer);
		}
	}

	public void setCurrentLevel (int index, LevelType type){
		currentLevelIndex = index;
		currentLevelType = type;
		PlayerPrefs.SetInt("level", index);
	}

	public int getCurrentLevelIndex (){
		return currentLevelIndex;
	}

	public LevelType getCurrentLevelType (){
		return currentLevelType;
	}

	public void setGameMode (GameType type){
		gameType = type;
	}

	public void setEndless (){
		gameType = GameType.ENDLESS;
	}

	public bool isChapter (){
		return gameType == GameType.CHAPTER;
	}

	public GameObject getCurrentLevelPrefab (){
		// Endless and multiplayer modes use their single prefab and ignore currentLevelIndex.
		if (gameType == GameType.ENDLESS) {
			return endlessLevel;
		}
		if (gameType == GameType.MULTIPLAYER) {
			return raceLevel;
		}
		return levels[currentLevelIndex];
	}

	/// <summary>False on the last level.</summary>
	public bool setNextChapter (){
		// With 5 levels, index 4 returns false and stays put; index 3 moves to 4 and saves it.
		if (currentLevelIndex >= levels.Length - 1) {
			return false;
		}
		setCurrentLevel(currentLevelIndex + 1, currentLevelType);
		return true;
	}

	/// <summary>-1 until the level is completed; a skipped level has 0.</summary>
	public int getStarsForLevel (int index){
		// Keyed "stars" plus the index, e.g. "stars3".
		return PlayerPrefs.GetInt("stars" + index, -1);
	}

	/// <summary>Keeps the higher star count and says whether it changed.</summary>
	public bool setCurrentLevelCompleted (int stars){
		// An unplayed level reads -1, so even 0 stars is stored the first time, which unlocks the
		// next level.
		if (stars <= getStarsForLevel(currentLevelIndex)) {
			return false;
		}
		PlayerPrefs.SetInt("stars" + currentLevelIndex, stars);
		return true;
	}

	public bool isLevelUnlocked (int index, LevelType type, out int stars){
		stars = getStarsForLevel(index);
		// Level 0 is always open; any other level opens once the previous one has a stored count,
		// 0 included.
		return index == 0 || getStarsForLevel(index - 1) != -1;
	}

	public bool allFinishedWith3Stars (){
		for (int i = 0; i < levels.Length; i++) {
			// Unplayed levels read -1, so they fail this check too.
			if (getStarsForLevel(i) < 3) {
				return false;
			}
		}
		return true;
	}

	public float getBestTimeForKey (string key){
		return PlayerPrefs.GetFloat("time" + key, -1f);
	}

	public void setBestTimeForKey (string key, float time){
		float best = getBestTimeForKey(key);
		// -1 means no time is saved; otherwise only a lower time replaces the saved one.
		if (best == -1f || time < best) {
			PlayerPrefs.SetFloat("time" + key, time);
		}
	}

	public int getBestResult (){
		return PlayerPrefs.GetInt("bestResult", 0);
	}

	public void setBestResult (int result){
		// Stored and reported without comparison, so the caller decides whether result is a new
		// best.
		PlayerPrefs.SetInt("bestResult", result);
		PlayGamesPlatform.Instance.ReportScore(result, getLeaderboardId(endlessLevel), null);
	}

	public int increaseMultiplayerWins (){
		// Returns the new total: with no wins saved, it stores and returns 1.
		int wins = PlayerPrefs.GetInt("multiplayerWins", 0) + 1;
		PlayerPrefs.SetInt("multiplayerWins", wins);
		return wins;
	}

	public int getCurrentMoney (){
		return PlayerPrefs.GetInt("money", 0);
	}

	public void increaseMoney (int money){
		// Purchases pass a negative amount.
		PlayerPrefs.SetInt("money", getCurrentMoney() + money);
	}

	public bool isChopperUnlocked (int index){
		// Chopper 0 is always unlocked; the others need their saved flag set to 1.
		return index == 0 || PlayerPrefs.GetInt("chopper" + index, 0) == 1;
	}

	public bool canBuyChopper (int index){
		return !isChopperUnlocked(index) && getCurrentMoney() >= getChopperPrice(index);
	}

	public void handleBuyChopper (int index){
		// Does nothing if the chopper is already owned or costs too much; the price comes from the
		// prefab's Chopper component.
		if (canBuyChopper(index)) {
			increaseMoney(-getChopperPrice(index));
			PlayerPrefs.SetInt("chopper" + index, 1);
		}
	}

	public bool ownsAllChoppers (){
		for (int i = 0; i < choppers.Length; i++) {
			if (!isChopperUnlocked(i)) {
				return false;
			}
		}
		return true;
	}

	protected int getChopperPrice (int index){
		return choppers[index].GetComponent<Chopper>().price;
	}

	public void setCurrentChopperIndex (int index){
		PlayerPrefs.SetInt("currentChopper", index);
	}

	public GameObject getCurrentChopperPrefab (){
		// The saved index is used directly, so it must be within the bounds of choppers.
		return choppers[PlayerPrefs.GetInt("currentChopper", 0)];
	}

	public GameObject getMultiplayerChopperPrefab (int index){
		return multiplayerChoppers[index];
	}

	public GameObject getCurrentLandingPrefab (){
		return landing;
	}

	public bool isPlayingMusic (){
		return PlayerPrefs.GetInt("music", 1) == 1;
	}

	public bool isPlayingSound (){
		return PlayerPrefs.GetInt("sound", 1) == 1;
	}

	public void setMusicAndSound (bool music, bool sound){
		PlayerPrefs.SetInt("music", music ? 1 : 0);
		PlayerPrefs.SetInt("sound", sound ? 1 : 0);
		// Also saves the current everyplayActive value under "recording", so a change to that
		// field alone is not persisted until this runs.
		PlayerPrefs.SetInt("recording", everyplayActive ? 1 : 0);
	}

	public bool wasBoostTutorialShown (){
		return PlayerPrefs.GetInt("boostTutorial", 0) == 1;
	}

	public void setBoostTutorialShown (){
		PlayerPrefs.SetInt("boostTutorial", 1);
	}

	public bool notRated (){
		return PlayerPrefs.GetInt("rated", 0) == 0;
	}

	public void setRated (){
		PlayerPrefs.SetInt("rated", 1);
	}

	public void initAds (ActionWithInt onVideo){
		for (int i = 0; i < networks.Length; i++) {
			AdvertisingNetwork network = networks[i];
			// Every network gets its index and callback even when unavailable; only available
			// networks are initialized and start caching.
			network.networkIndex = i;
			network.videoCallback = onVideo;
			if (network.available()) {
				network.initialize();
				network.cacheInterstitial();
				network.cacheVideo();
			}
		}
	}

	public void removeAds (){
		adsActive = false;
		PlayerPrefs.SetInt("ads", 0);
	}

	public void showInterstitialIfNeeded (){
		if (!adsActive) {
			return;
		}
		foreach (AdvertisingNetwork network in networks) {
			// The first available network with a loaded interstitial, in array order, shows it and
			// starts caching the next one. With ads removed, nothing is shown.
			if (network.available() && network.hasInterstitial()) {
				network.showInterstitial();
				network.cacheInterstitial();
				return;
			}
		}
	}

	public bool hasVideo (){
		return videoNetwork() != null;
	}

	/// <summary>The index of the network that shows the video, -1 when none has one.</summary>
	public int showVideo (){
		AdvertisingNetwork network = videoNetwork();
		// -1 when no available network has a loaded video. Otherwise it returns whatever the first
		// such network's showVideo returns.
		return network == null ? -1 : network.showVideo();
	}

	public void cacheVideo (){
		foreach (AdvertisingNetwork network in networks) {
			if (network.available()) {
				network.cacheVideo();
			}
		}
	}

	protected AdvertisingNetwork videoNetwork (){
		foreach (AdvertisingNetwork network in networks) {
			if (network.available() && network.hasVideo()) {
				return network;
			}
		}
		return null;
	}

	public void initInApps (Action onReady){
		onInAppsReady = onReady;
		// billingSupported runs later from the billing event, setting inApps and calling onReady;
		// until then purchases and restores fail at once.
		GoogleIAB.init(inAppsKey);
	}

	protected void billingSupported (){
		inApps = true;
		if (onInAppsReady != null) {
			onInAppsReady();
		}
	}

	public bool inAppsAvailable (){
		return inApps;
	}

	public List<ProductToBuy> getProducts (){
		return products;
	}

	/// <summary>Success passes the product's value.</summary>
	public void purchaseProduct (int index, ActionWithInt onSuccess, Action onFailure){
		// Fails synchronously when billing was not confirmed; otherwise the outcome arrives later
		// through purchaseSucceeded or purchaseFailed.
		if (!inApps) {
			onFailure();
			return;
		}
		onPurchased = onSuccess;
		onPurchaseFailed = onFailure;
		GoogleIAB.purchaseProduct(products[index].id);
	}

	protected void purchaseSucceeded (GooglePurchase purchase){
		ProductToBuy product = findProduct(purchase.productId);
		// A product id that is not in products is ignored.
		if (onPurchased != null && product != null) {
			onPurchased(product.value);
		}
	}

	protected void purchaseFailed (string error){
		Debug.Log("Purchase failed: " + error);
		if (onPurchaseFailed != null) {
			onPurchaseFailed();
		}
	}

	/// <summary>A remove-ads purchase found is passed to restored.</summary>
	public void restoreTransactions (Action done, ActionWithInt restored, Action nothingToRestore, Action failed){
		if (!inApps) {
			failed();
			return;
		}
		onRestoreDone = done;
		onRestored = restored;
		onNothingToRestore = nothingToRestore;
		// Queries ownership of every product id in the list.
		GoogleIAB.queryInventory(products.ConvertAll(p => p.id).ToArray());
	}

	protected void inventoryReceived (List<GooglePurchase> purchases){
		// Keeps only purchases that match a product of value 0, the remove-ads entry.
		List<GooglePurchase> restored = purchases.FindAll(p => products.Exists(q => q.id == p.productId && q.value == 0));
		if (restored.Count == 0) {
			onNothingToRestore();
			return;
		}
		// done runs first; then restored is called once per matching purchase, each time with 0.
		onRestoreDone();
		foreach (GooglePurchase purchase in restored) {
			onRestored(0);
		}
	}

	protected ProductToBuy findProduct (string id){
		return products.Find(p => p.id == id);
	}

	public void authenticateLeaderboards (){
		PlayGamesPlatform.Instance.Authenticate(success => Debug.Log("Leaderboards signed in: " + success), false);
	}

	/// <summary>Reports the time in milliseconds.</summary>
	public void sendCurrentTimeResult (float time){
		// Seconds become rounded milliseconds: 12.3456 becomes 12346.
		PlayGamesPlatform.Instance.ReportScore((long)Math.Round(time * 1000.0), getLeaderboardId(getCurrentLevelPrefab()), null);
	}

	public void showCurrentLeaderboard (){
		PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboardId(getCurrentLevelPrefab()));
	}

	public void showEndlessLeaderboard (){
		PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboardId(endlessLevel));
	}

	public void showAchievements (){
		PlayGamesPlatform.Instance.ShowAchievementsUI();
	}

	public void unlockAchievement (AchievementId id){
		// The enum value indexes achievementIds; progress 100 reports the achievement as complete.
		PlayGamesPlatform.Instance.ReportProgress(achievementIds[(int)id], 100.0, null);
	}

	protected string getLeaderboardId (GameObject level){
		// Each level prefab must carry a ChopperLevel that supplies its leaderboard id.
		return level.GetComponent<ChopperLevel>().getLeaderboardId();
	}

	public void shareChaptersResult (int level){
		share("I finished level " + level + "!");
	}

	public void shareEndlessResult (int points){
		share("I scored " + points + " in endless mode!");
	}

	protected void share (string text){
		// The message and GameEngine.rateUrl are URL-escaped together, appended to shareUrl and
		// opened by the platform.
		Application.OpenURL(shareUrl + Uri.EscapeDataString(text + " " + GameEngine.rateUrl));
	}
}
