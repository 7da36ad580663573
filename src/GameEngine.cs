/*
 * Runs the game's screen and play flow as a state machine kept in currentState. Update branches on
 * that state: it animates the main menu, handles keys on the map and result screens, and during
 * play it polls the input handlers, steers one or two choppers, advances the timer and sends
 * position messages in online matches. initCurrentLevel replaces any loaded level with a new
 * prefab instance and starts it either waiting for a first press or on a countdown.
 * handleGameFinished and handlePlayerDied settle money, stars, records and recording, while most
 * screen changes wait in coroutines for a 0.5 s black fade. Purchases, rewarded videos,
 * matchmaking and recording report back through callbacks that GameManager, the multiplayer
 * controller and Everyplay invoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Object = UnityEngine.Object;

public class GameEngine : MonoBehaviour, MPUpdateListener
{
	/// <summary>
	/// Polled during play. Handlers with playerId 0 steer currentChopper and those with playerId 1
	/// steer opponentChopper, while a press on any handler starts a level that is waiting for
	/// input.
	/// </summary>
	public InputHandler[] inputHandlers;

	/// <summary>
	/// Set by initCurrentLevel and set to null by destroyLevel. Most gameplay and result methods
	/// dereference it without a check, so they need a loaded level.
	/// </summary>
	protected ChopperLevel currentLevel;

	private GameManager gameManager;

	/// <summary>
	/// Drives Update's branching. prevState holds the state to restore when the shop or the
	/// multiplayer interruption panel closes.
	/// </summary>
	protected GameState currentState;

	protected GameState prevState;

	public GUIController guiController;

	public Chopper currentChopper;

	/// <summary>
	/// The second chopper in two-player levels. Player 1 input steers it offline, and
	/// UpdateReceived steers it online. PlayerLeftRoom destroys it and resets it to null when the
	/// remote player leaves.
	/// </summary>
	protected Chopper opponentChopper;

	/// <summary>
	/// Set true by initMultiplayer for TwoPlayerEndlessLevel instances and false for every other
	/// level. It gates multiplayer scoring, the result panels and position messages.
	/// </summary>
	protected bool playingMultiplayer;

	/// <summary>
	/// True only when the two-player level is also an OnlineTwoPlayerMultiplayer. Network messages
	/// are sent only while it is set.
	/// </summary>
	protected bool online;

	public static int OBSTACLE_LAYER;

	public static int UI_LAYER;

	public static int WATER_LAYER;

	/// <summary>
	/// Elapsed play time in seconds, added to each PLAYING frame by updateTime and reset by
	/// resetTime. onCheatingDetected overwrites it with 1000.
	/// </summary>
	protected ObscuredFloat timePlay;

	public AudioClip pointClip;

	public AudioClip collectedAllClip;

	public CameraFollow cameraFollow;

	public CameraMoving cameraMoving;

	public AudioClip victoryClip;

	public AudioClip lostClip;

	/// <summary>
	/// Number of victims the remote opponent has collected, counted in UpdateReceived. When it
	/// reaches the level's destination points, the opponent is marked as finished.
	/// </summary>
	protected int opponentPoints;

	/// <summary>
	/// Countdown value that showCounting sets and handleCounting lowers once per second, together
	/// with lastCountTime.
	/// </summary>
	protected int counter;

	protected float lastCountTime;

	/// <summary>
	/// Minimum gap between periodic position messages, 0.08 s, so handleSendingUpdates sends at
	/// most about 12.5 per second.
	/// </summary>
	public static float multiplayerPositionTimeout;

	/// <summary>
	/// Set when the opponent reaches the destination points first. handleGameFinished then records
	/// no multiplayer win.
	/// </summary>
	protected bool opponentFinished;

	/// <summary>
	/// Both sides of the confirmation handshake. The match starts only once meConfirmed and
	/// opponentConfirmed are both true, whichever arrives second.
	/// </summary>
	protected bool meConfirmed;

	protected bool opponentConfirmed;

	protected bool tokenSent;

	public AudioClip[] countingClips;

	public GeneralMultiplayerController multiplayerController;

	/// <summary>
	/// Shared by handleSendingUpdates and notifyChopperStateChanged, so an immediate state-change
	/// message also restarts the periodic 0.08 s timer.
	/// </summary>
	protected float lastSentMessageTime;

	/// <summary>
	/// Set while this player has confirmed and waits for the opponent. handleWaitForConfirmation
	/// compares Time.time with waitingForConfirmationStart against confirmationTimeout.
	/// </summary>
	protected bool waitingForConfirmation;

	protected float waitingForConfirmationStart;

	protected float confirmationTimeout = 30f;

	/// <summary>
	/// One-shot flag that LeftRoomConfirmed reads and then clears.
	/// </summary>
	protected bool dontGoTOMainMenu;

	protected bool waiting;

	/// <summary>
	/// Result of matchmaking, true until a match sets it. It is passed to setPlayerOnLeft to choose
	/// the side of the local chopper.
	/// </summary>
	protected bool hostingGame = true;

	public Transform mainMenuChopper;

	/// <summary>
	/// Display-only copy of the selected chopper. showSelectedChopper rebuilds it, and the level
	/// map takes it over in scheduledShowChopper.
	/// </summary>
	protected GameObject menuChopper;

	public GameObject tapToPlay;

	protected float lastSwitchTime;

	protected static GameEngine instance;

	public LevelsToSelect levelsSelectHandler;

	protected bool music;

	protected bool sound;

	public AudioClip mainMusic;

	/// <summary>
	/// Losses since the last win, skip or return to the menu. When it exceeds lostsToVideo, the
	/// lost panel offers a video skip.
	/// </summary>
	protected int currentLosts;

	/// <summary>
	/// Tells onVideoCompleted which reward to grant. It is set just before each video is shown.
	/// </summary>
	protected VideoState videoState;

	/// <summary>
	/// First direction pressed for player index 0 and player index 1. When both directions are
	/// held, this decides which way the chopper flies.
	/// </summary>
	protected Direction[] firstPressed = new Direction[2]
	{
		Direction.NONE,
		Direction.NONE
	};

	protected int newRecordMoneyPremium = 6;

	/// <summary>
	/// Index of the last mountain the opponent collected from, or -1 before any. Each change counts
	/// as one opponent point.
	/// </summary>
	protected int lastCollectedByOpponentMountainIndex = -1;

	protected string opponentName = string.Empty;

	/// <summary>
	/// Share of the star reward paid when a finished level is replayed without beating its stars.
	/// </summary>
	protected float nextLevelFinishMoneyFactor = 0.2f;

	public ObscuredString iosMultiplayerLeaderboard = string.Empty;

	public ObscuredString androidMultiplayerLeaderboard = string.Empty;

	protected bool animateChopper;

	public AudioClip lockedClip;

	public AudioClip selectedClip;

	public AudioClip boughtClip;

	public GameObject coinsPrefab;

	/// <summary>
	/// Loss threshold for the skip-by-video offer. watchToSkip raises it by one each time a skip
	/// video is shown.
	/// </summary>
	protected int lostsToVideo = 5;

	protected bool everyplayActive;

	/// <summary>
	/// Counts main menu visits. showMainMenu uses it to alternate the cash offer and the rate
	/// button.
	/// </summary>
	protected int mainMenuShown;

	public EveryplayAnimatedThumbnail[] everyplayThumbnails;

	protected float addDelayVal = 0.6f;

	/// <summary>
	/// Drift of the map chopper: the (1,1,0) direction times moveSpeed 3 gives about 4.24 units per
	/// second diagonally.
	/// </summary>
	protected Vector3 moveVector = new Vector3(1f, 1f, 0f);

	protected float moveSpeed = 3f;

	/// <summary>
	/// Direction presses counted while the boost tutorial is visible. It is hidden on the third
	/// press.
	/// </summary>
	private int boostCounter;

	/// <summary>
	/// Used as a counter. scheduledInitAgain subtracts 1 while it is above 0, so retries of chapter
	/// level 0 show the tutorial twice.
	/// </summary>
	protected float tutorialShownTime = 2f;

	protected int freeCashOfferFactor = 3;

	public EveryplayThumbnailPool thumbnailPool;

	protected int thumbnailWidth = 200;

	protected bool shouldStopRecording;

	/// <summary>
	/// Number of launches on which the ad panel still appears. It is persisted under adKey and
	/// defaults to 3 when nothing is stored.
	/// </summary>
	protected int needShow;

	public UIPanel adPanel;

	protected string adKey = "showAdfduidfiut";

	protected string adUrl = "https://play.google.com/store/apps/details?id=com.example.soccerhit";

	public static string rateUrl;

	private string thumbnailPath = string.Empty;

	/// <summary>
	/// Counts deaths across all instances. handlePlayerDied shows an interstitial on every fourth
	/// one.
	/// </summary>
	public static int adsCounter;

	static GameEngine()
	{
		OBSTACLE_LAYER = 8;
		UI_LAYER = 5;
		WATER_LAYER = 12;
		multiplayerPositionTimeout = 0.08f;
		rateUrl = "https://play.google.com/store/apps/details?id=com.example.chopper";
	}

	/// <summary>
	/// Publishes the singleton before other objects' Start methods can call getInstance, then shows
	/// the ad panel while launches remain.
	/// </summary>
	private void Awake()
	{
		instance = this;
		needShow = PlayerPrefs.GetInt(adKey, 3);
		if (needShow > 0) adPanel.BringIn();
		guiController.showBottomButtons();
	}

	/// <summary>
	/// Following the link sets the stored count to 0, so Awake no longer brings in the panel on
	/// later launches.
	/// </summary>
	public void showSoccer()
	{
		Application.OpenURL(adUrl);
		adPanel.Dismiss();
		guiController.showBottomButtons();
		needShow = 0;
		PlayerPrefs.SetInt(adKey, needShow);
	}

	/// <summary>
	/// Each dismissal uses up one launch, with a floor of 0. From the default 3, a player who keeps
	/// skipping sees the panel on three launches: 3→2, 2→1, 1→0.
	/// </summary>
	public void skipAd()
	{
		needShow--;
		if (needShow < 0)
		{
			needShow = 0;
		}
		PlayerPrefs.SetInt(adKey, needShow);
		adPanel.Dismiss();
		guiController.showBottomButtons();
	}

	/// <summary>
	/// Adds one map button per normal level with its unlock state and stars. handleNormalInited is
	/// called before handleInitiationEnd.
	/// </summary>
	protected void initLevelsToSelect()
	{
		for (int i = 0; i < gameManager.levels.Length; i++)
		{
			int stars;
			bool unlocked = gameManager.isLevelUnlocked(i, LevelType.NORMAL, out stars);
			levelsSelectHandler.addButton(this, i, LevelType.NORMAL, unlocked, stars);
		}
		levelsSelectHandler.handleNormalInited();
		levelsSelectHandler.handleInitiationEnd();
	}

	/// <summary>
	/// The clip is assigned every time, but playback starts only when music is enabled and the
	/// source is idle.
	/// </summary>
	protected void playMusic(AudioClip clp)
	{
		guiController.audio.clip = clp;
		if (gameManager.isPlayingMusic() && !guiController.audio.isPlaying)
		{
			guiController.audio.Play();
		}
	}

	protected void updateLevelButtonStars(int index, LevelType type, bool unlocked, int stars)
	{
		levelsSelectHandler.updateStarsForButton(index, type, unlocked, stars);
	}

	/// <summary>
	/// The map panel appears at once. The menu chopper is moved onto it 0.5 s later, and the state
	/// changes to SELECT_CHAPTER.
	/// </summary>
	protected void showLevelsPanel(int levelToShow, int destLevel)
	{
		StartCoroutine(scheduledShowChopper(0.5f, levelToShow, destLevel));
		guiController.showLevelsSelectPanel(gameManager.getBestResult());
		currentState = GameState.SELECT_CHAPTER;
	}

	/// <summary>
	/// Detaches the menu chopper from the main menu and restores scale 1 before handing it to the
	/// map. When the levels differ, after a finished level moves the chopper on, collectedAllClip
	/// plays 1.5 s later, 2 s after the panel opened.
	/// </summary>
	private IEnumerator scheduledShowChopper(float time, int levelToShow, int destLevel)
	{
		yield return new WaitForSeconds(time);
		animateChopper = false;
		menuChopper.transform.parent = null;
		menuChopper.transform.localScale = new Vector3(1f, 1f, 1f);
		levelsSelectHandler.setChopper(menuChopper, levelToShow, destLevel);
		if (levelToShow != destLevel)
		{
			StartCoroutine(scheduledPlayClip(1.5f, collectedAllClip));
		}
	}

	/// <summary>
	/// Argument order is (time, clip). The overload further down takes (clip, time).
	/// </summary>
	private IEnumerator scheduledPlayClip(float time, AudioClip clip)
	{
		yield return new WaitForSeconds(time);
		playClip(clip);
	}

	protected void revealMenuChopper()
	{
		showSelectedChopper();
	}

	/// <summary>
	/// Stops any running recording first so each level gets a new one, and clears the stored
	/// thumbnail path.
	/// </summary>
	protected void startRecording()
	{
		if (everyplayEnabled())
		{
			Debug.Log("Starting everyplay record!");
			if (Everyplay.IsRecording())
			{
				Everyplay.StopRecording();
			}
			thumbnailPath = string.Empty;
			Everyplay.StartRecording();
			shouldStopRecording = false;
		}
	}

	/// <summary>
	/// Writes enabled only where it differs from the requested flag.
	/// </summary>
	protected void setThumbnailsActive(bool flag)
	{
		foreach (EveryplayAnimatedThumbnail thumbnail in everyplayThumbnails)
		{
			if (thumbnail.enabled != flag)
			{
				thumbnail.enabled = flag;
			}
		}
	}

	protected void showThumbnails()
	{
		if (everyplayEnabled())
		{
			setThumbnailsActive(true);
		}
	}

	protected void stopRecording()
	{
		if (everyplayEnabled())
		{
			Debug.Log("Stoping everyplay record!");
			if (Everyplay.IsRecording())
			{
				Everyplay.StopRecording();
			}
		}
	}

	public void RecordingStoppedDelegate()
	{
		Debug.Log("Recording ended");
	}

	/// <summary>
	/// Keeps the path of the last thumbnail. startRecording clears it.
	/// </summary>
	public void ThumbnailReadyAtFilePathDelegate(string filePath)
	{
		Debug.Log("Thumbnail loaded at path: " + filePath);
		thumbnailPath = filePath;
	}

	public void ThumbnailSuccess(Texture2D texture)
	{
		Debug.Log("Thumbnail loaded!");
	}

	public void ThumbnailError(string error)
	{
		Debug.Log("Thumbnail loading failed: " + error);
	}

	/// <summary>
	/// When a recording is still pending stop, it is stopped before the sharing dialog opens and
	/// the delayed stop is cancelled. Without recording, the result is shared as text for the
	/// current mode.
	/// </summary>
	public void shareLastRecording()
	{
		Debug.Log("sharing last recording");
		if (everyplayEnabled())
		{
			if (shouldStopRecording)
			{
				shouldStopRecording = false;
				stopRecording();
			}
			Everyplay.ShowSharingModal();
		}
		else if (currentLevel.isEndless())
		{
			shareEndlessResult();
		}
		else
		{
			shareChaptersResult();
		}
	}

	public void backFromLevelSelect()
	{
		hideMap();
		backToMainMenu();
	}

	/// <summary>
	/// Hides the map and, 0.5 s later, builds a new menu chopper to replace the one handed to the
	/// map.
	/// </summary>
	protected void hideMap()
	{
		levelsSelectHandler.setVisible(false);
		StartCoroutine(scheduledRecreateChopper(0.5f));
	}

	private IEnumerator scheduledRecreateChopper(float time)
	{
		yield return new WaitForSeconds(time);
		showSelectedChopper();
	}

	private IEnumerator scheduledBackToMain(float time)
	{
		yield return new WaitForSeconds(time);
		backToMainMenu();
	}

	protected void unlockAchievement(AchievementId achievement)
	{
		gameManager.unlockAchievement(achievement);
	}

	public static GameEngine getInstance()
	{
		return instance;
	}

	/// <summary>
	/// True only while a level waits for its first press or is being played.
	/// </summary>
	public bool shouldAnimate()
	{
		return currentState == GameState.WAITING_FOR_START || currentState == GameState.PLAYING;
	}

	/// <summary>
	/// Indexes countingClips directly, so a countdown from 3 needs at least four clips, index 0 to
	/// 3.
	/// </summary>
	protected void playCountClip(int index)
	{
		audio.clip = countingClips[index];
		audio.Play();
	}

	public void playLocked()
	{
		playClip(lockedClip);
	}

	public void playBought(Vector3 pos)
	{
		playClip(boughtClip);
	}

	public void playSelected()
	{
		playClip(selectedClip);
	}

	/// <summary>
	/// Records the chosen level in GameManager, fades to black and starts the chapter 0.5 s later,
	/// while the screen is dark.
	/// </summary>
	public void onLevelPressed(int buttonId, LevelType type)
	{
		playSelected();
		hideAndroidBottomBar();
		levelsSelectHandler.animateTo(buttonId);
		gameManager.setCurrentLevel(buttonId, type);
		guiController.showAndHideBlack(0.5f);
		StartCoroutine(scheduledStartChapter(0.5f));
	}

	private IEnumerator scheduledStartChapter(float t)
	{
		yield return new WaitForSeconds(t);
		startChapter();
	}

	public void playAgain()
	{
		guiController.showStarsImmediatelly();
		stopClip();
		guiController.showAndHideBlack(0.5f);
		StartCoroutine(scheduledInitAgain(0.5f));
	}

	/// <summary>
	/// Runs in the middle of the fade: closes the result panel, reloads the level and shows the
	/// tutorial again on limited retries of the first chapter level.
	/// </summary>
	private IEnumerator scheduledInitAgain(float time)
	{
		yield return new WaitForSeconds(time);
		guiController.hideCurrentPanel();
		initCurrentLevel();
		guiController.showResults(currentLevel.hasPointResult(), currentLevel.hasTimeResult(), playingMultiplayer);
		if (gameManager.getCurrentLevelIndex() == 0 && gameManager.isChapter() && tutorialShownTime > 0f)
		{
			tutorialShownTime -= 1f;
			guiController.showTutorial();
		}
	}

	/// <summary>
	/// Level 0 shows the basic tutorial. Later levels show the boost tutorial once, only when it
	/// was not yet shown and the chopper can boost, and the shown flag is persisted.
	/// </summary>
	protected void startChapter()
	{
		Debug.Log("Starting chapter!");
		gameManager.setGameMode(GameType.CHAPTER);
		guiController.hideCurrentPanel();
		initCurrentLevel();
		if (gameManager.getCurrentLevelIndex() == 0)
		{
			Debug.Log("Showing tutorial");
			guiController.showTutorial();
		}
		else if (!gameManager.wasBoostTutorialShown() && currentChopper.canHaveBoost)
		{
			boostCounter = 0;
			guiController.showBoostTutorial();
			gameManager.setBoostTutorialShown();
		}
	}

	public void continueGame()
	{
		startChapter();
	}

	public void playNewGame()
	{
		startChapter();
	}

	public float getTimePlay()
	{
		return timePlay;
	}

	/// <summary>
	/// showCounting(3) shows "3" and plays clip 3. handleCounting then shows "2" after 1 s, "1"
	/// after 2 s and "GO!" with clip 0 after 3 s, when play begins.
	/// </summary>
	protected void showCounting(int val)
	{
		counter = val;
		guiController.showCountingPanel(counter.ToString());
		lastCountTime = Time.time;
		playCountClip(counter);
		currentState = GameState.COUNTING;
		counter--;
	}

	/// <summary>
	/// Advances at most one step per second of Time.time. When counter reaches 0, the state becomes
	/// PLAYING and the panel closes.
	/// </summary>
	protected void handleCounting()
	{
		if (currentState == GameState.COUNTING)
		{
			if (Time.time - lastCountTime >= 1f)
			{
				lastCountTime = Time.time;
				if (counter > 0)
				{
					guiController.showCount(counter.ToString());
					playCountClip(counter);
					counter--;
				}
				else
				{
					guiController.showCount("GO!");
					currentState = GameState.PLAYING;
					guiController.hideCurrentPanel();
					playCountClip(0);
				}
			}
		}
	}

	public void notifyInvitationReceived(bool shouldaccept)
	{
		guiController.showNotificationSigns(true);
	}

	public void notifyInboxOpened()
	{
		guiController.showNotificationSigns(false);
	}

	/// <summary>
	/// gameManager is looked up first because nearly every later step uses it. Start-up work is
	/// staggered: in-app setup runs after 0.5 s, leaderboard sign-in after 2 s and the navigation
	/// bar is hidden again after 1 s.
	/// </summary>
	private void Start()
	{
		GameObject managerObject = GameObject.Find("GameManager");
		if (managerObject != null)
		{
			gameManager = managerObject.GetComponent<GameManager>();
		}
		showMainMenu();
		currentState = GameState.MAIN_MENU;
		multiplayerController.initMultiplayerEngine(this, onMakeMatchSuccess, onMakeMatchFailure, onProgress);
		initLevelsToSelect();
		guiController.showTotalMoney(gameManager.getCurrentMoney(), false);
		music = gameManager.isPlayingMusic();
		sound = gameManager.isPlayingSound();
		guiController.showInAppsButtons(false, true);
		StartCoroutine(scheduledInApps(0.5f));
		initAds();
		if (!gameManager.adsActive)
		{
			guiController.hideRemoveAds(string.Empty, false);
		}
		Debug.Log("Authenticating leaderboards");
		StartCoroutine(scheduledGameCenter(2f));
		hideAndroidBottomBar();
		StartCoroutine(scheduledHideBottomBar(1f));
		initEveryplay();
		setAntiCheat();
	}

	private IEnumerator scheduledInApps(float time)
	{
		yield return new WaitForSeconds(time);
		gameManager.initInApps(inAppsReady);
	}

	private IEnumerator scheduledGameCenter(float time)
	{
		yield return new WaitForSeconds(time);
		gameManager.authenticateLeaderboards();
	}

	/// <summary>
	/// Closes settings and passes four outcomes: restore done, ads removed, nothing to restore and
	/// failure.
	/// </summary>
	public void restoreTransactions()
	{
		hideSettings();
		guiController.hideRemoveAds("OPERATION IN PROGRESS...", false);
		gameManager.restoreTransactions(restoreS, onRemoveAdsSuccess, onNotToRestore, onRemoveAdsFailed);
	}

	public void restoreS()
	{
		guiController.hideRemoveAds("RESTORE DONE", false);
	}

	public void onNotToRestore()
	{
		guiController.hideRemoveAds("NO PRODUCTS FOUND", true);
	}

	/// <summary>
	/// Product 0 is the ads-removal purchase. Nothing happens when in-apps are unavailable.
	/// </summary>
	public void removeAds()
	{
		if (gameManager.inAppsAvailable())
		{
			guiController.hideRemoveAds("OPERATION IN PROGRESS...", false);
			gameManager.purchaseProduct(0, onRemoveAdsSuccess, onRemoveAdsFailed);
		}
	}

	protected void onRemoveAdsSuccess(int val)
	{
		guiController.hideRemoveAds("ADS REMOVED!", false);
		gameManager.removeAds();
	}

	protected void onRemoveAdsFailed()
	{
		guiController.hideRemoveAds("TRY AGAIN LATER...", true);
	}

	protected void initAds()
	{
		gameManager.initAds(onVideoCompleted);
	}

	/// <summary>
	/// Reads videoState to grant the reward. A skip is applied only for a nonzero index, after 0.3
	/// s, while the cash reward adds 100 money whatever the index.
	/// </summary>
	protected void onVideoCompleted(int index)
	{
		Debug.Log("Video watched!");
		switch (videoState)
		{
		case VideoState.WATCH_TO_SKIP:
			Debug.Log("Running scheduled skip");
			if (index != 0)
			{
				StartCoroutine(scheduledSkipLevel(0.3f));
			}
			break;
		case VideoState.WATCH_TO_EARN_100:
			Debug.Log("Purchased money 100");
			gameManager.increaseMoney(100);
			guiController.showTotalMoney(gameManager.getCurrentMoney(), true);
			break;
		}
	}

	private IEnumerator scheduledSkipLevel(float time)
	{
		yield return new WaitForSeconds(time);
		Debug.Log("Skipping!");
		handleSkipped();
	}

	public void openEveryplay()
	{
		Everyplay.Show();
	}

	/// <summary>
	/// Subscribes five Everyplay events. OnDestroy removes the same five, and the two lists must
	/// stay matched.
	/// </summary>
	protected void initEveryplay()
	{
		Everyplay.ReadyForRecording += OnReadyForRecording;
		Everyplay.UploadDidStart += UploadStarted;
		Everyplay.UploadDidProgress += UploadProgress;
		Everyplay.RecordingStopped += RecordingStoppedDelegate;
		Everyplay.UploadDidComplete += UploadCompleted;
	}

	private void UploadStarted(int videoId)
	{
		Debug.Log("Everyplay upload started " + videoId);
	}

	private void UploadCompleted(int videoId)
	{
		Debug.Log("Everyplay upload  complered " + videoId);
	}

	private void UploadProgress(int videoId, float prog)
	{
		Debug.Log("Everyplay upload progress: " + videoId + " " + prog);
	}

	private void OnDestroy()
	{
		Everyplay.ReadyForRecording -= OnReadyForRecording;
		Everyplay.UploadDidStart -= UploadStarted;
		Everyplay.UploadDidProgress -= UploadProgress;
		Everyplay.RecordingStopped -= RecordingStoppedDelegate;
		Everyplay.UploadDidComplete -= UploadCompleted;
	}

	/// <summary>
	/// Stores whether the SDK can record, and everyplayEnabled also needs this. The community
	/// button appears 2 s later in either case.
	/// </summary>
	public void OnReadyForRecording(bool enabled)
	{
		everyplayActive = enabled;
		if (enabled)
		{
			Debug.Log("Recording supported!");
		}
		else
		{
			Debug.Log("Recoriding not supported");
		}
		StartCoroutine(scheduledShowEveryplayCom(2f));
	}

	private IEnumerator scheduledShowEveryplayCom(float time)
	{
		yield return new WaitForSeconds(time);
		guiController.showEveryplayCommunity();
	}

	/// <summary>
	/// Sets the reward kind before the video starts so onVideoCompleted credits 100 money. The cash
	/// button then gives way to the rate button for unrated players.
	/// </summary>
	public void cashVideo()
	{
		videoState = VideoState.WATCH_TO_EARN_100;
		if (gameManager.hasVideo())
		{
			gameManager.showVideo();
			guiController.showMainGetMoreCash(false);
			if (gameManager.notRated())
			{
				guiController.showRateMain(true);
			}
		}
	}

	public void watchVideo()
	{
		videoState = VideoState.WATCH_TO_EARN_100;
		if (gameManager.hasVideo())
		{
			gameManager.showVideo();
			backFromInApps();
		}
	}

	/// <summary>
	/// Products with value 0 are left out of the price list. The arrays hold products.Count − 1
	/// entries: with 4 products, one of them at value 0, the other three fill 3 slots as "$" plus
	/// the value.
	/// </summary>
	protected void inAppsReady()
	{
		Debug.Log("In apps ready!");
		List<ProductToBuy> products = gameManager.getProducts();
		if (products != null && products.Count > 0)
		{
			string[] prices = new string[products.Count - 1];
			string[] labels = new string[products.Count - 1];
			int count = 0;
			for (int i = 0; i < products.Count; i++)
			{
				if (products[i].value != 0)
				{
					prices[count] = "$" + products[i].value;
					labels[count] = products[i].getLabel();
					count++;
				}
			}
			guiController.showInAppsButtons(true, gameManager.adsActive);
			guiController.showProductPrices(prices, labels);
		}
	}

	/// <summary>
	/// Products 1 to 3 are money packs. Their success callback receives the amount to add.
	/// </summary>
	public void product1()
	{
		showInAppsInProgress();
		gameManager.purchaseProduct(1, onProductSuccess, onProductFailed);
	}

	public void product2()
	{
		showInAppsInProgress();
		gameManager.purchaseProduct(2, onProductSuccess, onProductFailed);
	}

	public void product3()
	{
		showInAppsInProgress();
		gameManager.purchaseProduct(3, onProductSuccess, onProductFailed);
	}

	private void onProductSuccess(int money)
	{
		Debug.Log("Purchased money: " + money);
		gameManager.increaseMoney(money);
		guiController.showTotalMoney(gameManager.getCurrentMoney(), true);
		guiController.showInAppsProgress(true, "MONEY PUCHASED!\nYOU HAVE\n$" + money + " MORE");
		guiController.scheduledShowProgress(false, string.Empty, 1.5f);
	}

	private void onProductFailed()
	{
		Debug.Log("Purchase failuere");
		guiController.showInAppsProgress(true, "OPERATION FAILED, PLEASE, TRY LATER");
		guiController.scheduledShowProgress(false, string.Empty, 1.5f);
	}

	protected void showInAppsInProgress()
	{
		guiController.showInAppsProgress(true, "OPERATION IN PROGRESS...");
	}

	public void backFromInApps()
	{
		guiController.hideInApps();
	}

	/// <summary>
	/// Resets the loss counter and fades out. After 0.5 s, scheduledHideWhenBAcking closes the
	/// results, shows the menu and destroys the level.
	/// </summary>
	public void backToMainMenu()
	{
		guiController.hideRemoveAds(string.Empty, gameManager.adsActive && gameManager.inAppsAvailable());
		guiController.showStarsImmediatelly();
		currentLosts = 0;
		cameraFollow.enabled = false;
		guiController.showAndHideBlack(0.5f);
		StartCoroutine(scheduledHideWhenBAcking(0.5f));
		setThumbnailsActive(false);
		hideAndroidBottomBar();
	}

	private IEnumerator scheduledHideWhenBAcking(float time)
	{
		yield return new WaitForSeconds(time);
		guiController.hideResults();
		guiController.hideCurrentPanel();
		showMainMenu();
		destroyLevel();
	}

	protected void setAntiCheat()
	{
		CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector.StartDetection(onCheatingDetected);
	}

	/// <summary>
	/// Invoked by the anti-cheat detector. It overwrites the play time, zeroes the current score
	/// and sets the stored best result to 1.
	/// </summary>
	protected void onCheatingDetected()
	{
		Debug.Log("Cheating detected");
		timePlay = 1000f;
		if (currentLevel != null)
		{
			currentLevel.setScore(0);
		}
		gameManager.setBestResult(1);
	}

	/// <summary>
	/// Follows only on levels that enable camera follow, capped at the level's maxFollowHeight.
	/// </summary>
	protected void handleFollow()
	{
		if (currentLevel.cameraFollow && currentChopper != null)
		{
			cameraFollow.follow(currentChopper.transform.position, currentLevel.maxFollowHeight);
		}
	}

	public void handleMainMenuTap()
	{
		Debug.Log("HANDLING TAP");
		if (currentState == GameState.MAIN_MENU)
		{
			hideAndroidBottomBar();
			playChapters();
		}
	}

	/// <summary>
	/// Escape quits the app unless the mouse button went down in the same frame.
	/// </summary>
	protected void checkSwitchMainMenu()
	{
		if (!Input.GetMouseButtonDown(0) && Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}

	protected void showSelectMode()
	{
		guiController.showSelectMode();
		currentState = GameState.SELECT_MODE;
	}

	/// <summary>
	/// Toggles the prompt after each gap of more than 0.5 s, so one full on and off cycle takes
	/// about 1 s.
	/// </summary>
	protected void animateTapToPlay()
	{
		if (Time.time - lastSwitchTime > 0.5f)
		{
			lastSwitchTime = Time.time;
			if (tapToPlay.activeInHierarchy)
			{
				tapToPlay.SetActive(false);
			}
			else
			{
				tapToPlay.SetActive(true);
			}
		}
	}

	/// <summary>
	/// The gameplay branch runs environment, countdown and start checks first. When a press starts
	/// the game, startPlaying sets PLAYING, so input, level logic and the timer run in that same
	/// frame.
	/// </summary>
	private void Update()
	{
		if (isInMainMenu())
		{
			animateTapToPlay();
			checkSwitchMainMenu();
		}
		else if (currentState == GameState.SELECT_CHAPTER || currentState == GameState.WIN || currentState == GameState.LOST)
		{
			animatingChopper();
			if (Input.GetKeyDown(KeyCode.Space))
			{
				if (currentState == GameState.SELECT_CHAPTER)
				{
					onLevelPressed(0, LevelType.NORMAL);
				}
				else if (currentState == GameState.WIN)
				{
					playNext();
				}
				else if (currentState == GameState.LOST)
				{
					playAgain();
				}
			}
			else if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (currentState == GameState.SELECT_CHAPTER)
				{
					backFromLevelSelect();
				}
				else if (currentState == GameState.WIN || currentState == GameState.LOST)
				{
					backToMainMenu();
				}
			}
		}
		else
		{
			handleWaitForConfirmation();
			if (!isInGame())
			{
				return;
			}
			waiting = waitingForStart();
			handleEnvironment(waiting);
			handleCounting();
			if (waiting)
			{
				handleFollow();
				if (shouldStartGame())
				{
					startPlaying();
				}
			}
			if (shouldHandleGameInput())
			{
				handleSendingUpdates();
				handleInput();
				handleLevel();
				updateTime(true);
				handleFollow();
			}
		}
	}

	protected bool isInMainMenu()
	{
		return currentState == GameState.MAIN_MENU;
	}

	protected bool isInGame()
	{
		return currentState == GameState.PLAYING || currentState == GameState.WAITING_FOR_START || currentState == GameState.COUNTING;
	}

	protected void handleEnvironment(bool waiting)
	{
		if (currentLevel != null)
		{
			currentLevel.handleEnvironment(waiting);
		}
	}

	protected bool shouldHandleGameInput()
	{
		return currentState == GameState.PLAYING;
	}

	protected void startPlaying()
	{
		currentState = GameState.PLAYING;
		guiController.hideMessage();
		currentLevel.handleLevelStarted();
	}

	private IEnumerator scheduledStartRecording(float time)
	{
		yield return new WaitForSeconds(time);
		startRecording();
	}

	/// <summary>
	/// Uses |= instead of stopping at the first hit, so every handler's anythingPressed is called
	/// each frame.
	/// </summary>
	protected bool shouldStartGame()
	{
		bool pressed = false;
		for (int i = 0; i < inputHandlers.Length; i++)
		{
			pressed |= inputHandlers[i].anythingPressed();
		}
		return pressed;
	}

	protected bool waitingForStart()
	{
		return currentState == GameState.WAITING_FOR_START;
	}

	protected void handleLevel()
	{
		currentLevel.handleLevel();
	}

	protected bool isHost()
	{
		return hostingGame;
	}

	/// <summary>
	/// Clears the highlight, destroys both choppers, lets the level clear itself before its object
	/// is destroyed, then resets the camera.
	/// </summary>
	protected void destroyLevel()
	{
		hideHglight();
		if (currentChopper != null)
		{
			Object.Destroy(currentChopper.gameObject);
		}
		if (opponentChopper != null)
		{
			Object.Destroy(opponentChopper.gameObject);
			opponentChopper = null;
		}
		if (currentLevel != null)
		{
			currentLevel.clear();
			Object.Destroy(currentLevel.gameObject);
			currentLevel = null;
		}
		cameraMoving.resetCamera();
	}

	/// <summary>
	/// Any previous level is destroyed first. Endless levels show 0 stars, and the title icon is
	/// hidden only for chapter level 0. Two-player levels go through initMultiplayer, which creates
	/// the opponent and starts a countdown, while others wait for a press. The player chopper is
	/// then created and handed to the level, time and points are reset, and recording starts 0.5 s
	/// later.
	/// </summary>
	protected void initCurrentLevel()
	{
		destroyLevel();
		GameObject currentLevelPrefab = gameManager.getCurrentLevelPrefab();
		GameObject levelObject = (GameObject)Object.Instantiate(currentLevelPrefab);
		currentLevel = levelObject.GetComponent<ChopperLevel>();
		int stars = gameManager.getStarsForLevel(gameManager.getCurrentLevelIndex());
		if (currentLevel.isEndless())
		{
			stars = 0;
		}
		bool showIcon = gameManager.getCurrentLevelIndex() != 0 || currentLevel.isEndless();
		guiController.showLevelTitle(currentLevel.getLevelTitle(), 3f, stars, currentLevel.hint, showIcon);
		online = false;
		if (currentLevel is TwoPlayerEndlessLevel)
		{
			initMultiplayer();
		}
		else
		{
			playingMultiplayer = false;
			currentState = GameState.WAITING_FOR_START;
		}
		currentChopper = createChopper(playingMultiplayer, true);
		currentLevel.init(this, currentChopper);
		playMusic(currentLevel.music);
		resetTime();
		opponentPoints = 0;
		updateTime(false);
		updatePoints();
		guiController.showResults(currentLevel.hasPointResult(), currentLevel.hasTimeResult(), playingMultiplayer);
		if (currentLevel.cameraFollow)
		{
			cameraFollow.enabled = true;
			cameraFollow.setFollowDefaultPosition();
		}
		else
		{
			cameraFollow.enabled = false;
		}
		StartCoroutine(scheduledStartRecording(0.5f));
	}

	/// <summary>
	/// music and sound are working copies that the switches change. Only confirmSettings persists
	/// them.
	/// </summary>
	public void showSettings()
	{
		guiController.showSettings(music, sound, gameManager.everyplayActive);
		currentState = GameState.SETTINGS;
	}

	public void switchMusicOn()
	{
		Debug.Log("SWITCH MUSIC ON!");
		music = true;
		if (!guiController.audio.isPlaying)
		{
			guiController.audio.Play();
		}
		guiController.updateSettings(music, sound);
	}

	public void showAchievements()
	{
		gameManager.showAchievements();
	}

	public void switchMusicOff()
	{
		music = false;
		guiController.audio.Stop();
		guiController.updateSettings(music, sound);
	}

	public void switchSoundOn()
	{
		sound = true;
		guiController.updateSettings(music, sound);
	}

	public void switchRecordingOff()
	{
		gameManager.everyplayActive = false;
		guiController.updateRecordingSettings(gameManager.everyplayActive);
	}

	public void switchRecordingOn()
	{
		gameManager.everyplayActive = true;
		guiController.updateRecordingSettings(gameManager.everyplayActive);
	}

	public void switchSoundOff()
	{
		sound = false;
		guiController.updateSettings(music, sound);
	}

	public void confirmSettings()
	{
		gameManager.setMusicAndSound(music, sound);
		hideSettings();
	}

	/// <summary>
	/// Returns to MAIN_MENU and starts or stops the music source to match the current music flag.
	/// The flags are not persisted here.
	/// </summary>
	public void hideSettings()
	{
		guiController.hideSettings();
		currentState = GameState.MAIN_MENU;
		if (music)
		{
			if (!guiController.audio.isPlaying)
			{
				guiController.audio.Play();
			}
		}
		else if (guiController.audio.isPlaying)
		{
			guiController.audio.Stop();
		}
	}

	/// <summary>
	/// Resets per-match opponent tracking, creates the opponent chopper from multiplayer prefab 1
	/// and tells the level which side the local player takes. Online levels mark the opponent with
	/// setAIMoved(true), then a countdown from 3 starts.
	/// </summary>
	protected void initMultiplayer()
	{
		lastCollectedByOpponentMountainIndex = -1;
		opponentFinished = false;
		playingMultiplayer = true;
		opponentChopper = createChopper(true, false);
		((TwoPlayerEndlessLevel)currentLevel).setPlayerOnLeft(isHost(), opponentChopper, this);
		currentState = GameState.COUNTING;
		if (currentLevel is OnlineTwoPlayerMultiplayer)
		{
			online = true;
			opponentChopper.setAIMoved(true);
		}
		showCounting(3);
	}

	/// <summary>
	/// The map opens with both indices equal, so the chopper shows on the current level without
	/// moving and the arrival clip does not play.
	/// </summary>
	public void playChapters()
	{
		animateChopper = true;
		showLevelsPanel(gameManager.getCurrentLevelIndex(), gameManager.getCurrentLevelIndex());
	}

	protected void animatingChopper()
	{
		if (animateChopper)
		{
			menuChopper.transform.position += moveVector * Time.deltaTime * moveSpeed;
		}
	}

	protected void setMultiplayerMode()
	{
		currentState = GameState.MULTIPLAYER_CONNECTION;
		gameManager.setGameMode(GameType.MULTIPLAYER);
	}

	/// <summary>
	/// Switches to MULTIPLAYER_CONNECTION and signs in. onSignedIn or onSigningError updates the
	/// panel.
	/// </summary>
	public void playMultiplayer()
	{
		setMultiplayerMode();
		guiController.hideCurrentPanel();
		guiController.showConnectingMultiplayerPanel(true);
		multiplayerController.signInToMultiplayer(onSignedIn, onSigningError);
	}

	public void findOpponent()
	{
		multiplayerController.startMatchMaking(false);
		guiController.hideCurrentPanel();
		StartCoroutine(scheduledShowMultiplayerPanel(1f));
	}

	public void quickRace()
	{
		multiplayerController.startMatchMaking(true);
		onProgress(0f);
	}

	public void getMoreMoney()
	{
		guiController.showInApps();
	}

	protected void onProgress(float val)
	{
		guiController.showWaitingForConnection();
	}

	/// <summary>
	/// Seeds UnityEngine.Random from the hash of getHostId's string before the level is built. Any
	/// Random use during setup then follows that seed.
	/// </summary>
	protected void onMakeMatchSuccess(bool host)
	{
		hostingGame = host;
		Debug.Log("Matchmake success " + hostingGame);
		guiController.setConnectionMessage("OPPONENT READY");
		guiController.hideCurrentPanel();
		string hostId = multiplayerController.getHostId();
		UnityEngine.Random.seed = hostId.GetHashCode();
		guiController.showBackFromMultiplayer();
		setMultiplayerMode();
		initCurrentLevel();
	}

	protected void onMakeMatchFailure()
	{
		Debug.Log("Matchmake failure!");
		guiController.showMultiplayerConnectionProblem();
	}

	protected void onSignedIn()
	{
		Debug.Log("Signed in to multiplayer!");
		guiController.showMultiplayerConnected();
	}

	protected void onSigningError()
	{
		Debug.Log("Signing problems!");
		guiController.showMultiplayerConnectionProblem();
	}

	public void playEndless()
	{
		gameManager.setEndless();
		guiController.hideCurrentPanel();
		initCurrentLevel();
	}

	public void showHiglight(Vector3 position, Transform parent)
	{
		guiController.showHiglight(position, parent, true);
	}

	/// <summary>
	/// Shows the highlight at once and hides it after time seconds.
	/// </summary>
	public void showHiglightForTime(Vector3 position, Transform parent, float time)
	{
		showHiglight(position, parent);
		StartCoroutine(scheduledHiglightForTime(position, parent, time, false));
	}

	public IEnumerator scheduledHiglightForTime(Vector3 position, Transform parent, float time, bool show)
	{
		yield return new WaitForSeconds(time);
		if (show)
		{
			showHiglight(position, parent);
		}
		else
		{
			hideHglight();
		}
	}

	public void hideHglight()
	{
		guiController.showHiglight(Vector3.zero, null, false);
	}

	protected void showMap(int curr, int next)
	{
		showLevelsPanel(curr, next);
	}

	public void playNext()
	{
		internalPlayNext();
		gameManager.showInterstitialIfNeeded();
	}

	/// <summary>
	/// When setNextChapter reports no next level, both indices stay equal, so the map shows the
	/// chopper in place and plays no arrival clip.
	/// </summary>
	protected void internalPlayNext()
	{
		guiController.showStarsImmediatelly();
		stopClip();
		guiController.showAndHideBlack(0.5f);
		currentLosts = 0;
		int currentIndex = gameManager.getCurrentLevelIndex();
		int nextIndex = currentIndex;
		if (gameManager.setNextChapter())
		{
			nextIndex = gameManager.getCurrentLevelIndex();
		}
		guiController.hideCurrentPanel();
		Debug.Log("Showing map!");
		showMap(currentIndex, nextIndex);
	}

	public void allVictimsCollected()
	{
		playClip(collectedAllClip);
	}

	/// <summary>
	/// Builds a display chopper: engines are started, then colliders, audio sources and the Chopper
	/// component are destroyed, leaving the visuals placed at the menu anchor.
	/// </summary>
	protected void showSelectedChopper()
	{
		if (menuChopper != null)
		{
			Object.Destroy(menuChopper);
		}
		Chopper chopper = createChopper(false, true);
		menuChopper = chopper.gameObject;
		chopper.startEngines(true, true);
		Collider2D[] colliders = menuChopper.transform.GetComponentsInChildren<Collider2D>();
		foreach (Collider2D collider in colliders)
		{
			Object.Destroy(collider);
		}
		AudioSource[] audioSources = menuChopper.transform.GetComponentsInChildren<AudioSource>();
		foreach (AudioSource audioSource in audioSources)
		{
			Object.Destroy(audioSource);
		}
		menuChopper.transform.position = mainMenuChopper.position;
		menuChopper.transform.parent = mainMenuChopper.parent;
		Object.Destroy(chopper);
	}

	public bool canBuyChopper(int index)
	{
		return gameManager.canBuyChopper(index);
	}

	public void performBuyChopper(int index)
	{
		gameManager.handleBuyChopper(index);
		guiController.showTotalMoney(gameManager.getCurrentMoney(), true);
		if (gameManager.ownsAllChoppers())
		{
			unlockAchievement(AchievementId.ALL_CHOPPERS);
		}
	}

	/// <summary>
	/// Fetches GameManager on demand because this can be called before Start has looked it up.
	/// </summary>
	public bool isChopperUnlocked(int index)
	{
		if (gameManager == null)
		{
			gameManager = GameManager.getGameManager();
		}
		return gameManager.isChopperUnlocked(index);
	}

	public void selectChopper(int chopInd)
	{
		gameManager.setCurrentChopperIndex(chopInd);
		showSelectedChopper();
		backFromShopToMain();
	}

	/// <summary>
	/// In single player the selected chopper prefab is used and player is ignored. In multiplayer,
	/// prefab 0 is used for the local player and prefab 1 for the opponent.
	/// </summary>
	protected Chopper createChopper(bool multiplayer, bool player)
	{
		GameObject chopperObject;
		if (!multiplayer)
		{
			chopperObject = (GameObject)Object.Instantiate(gameManager.getCurrentChopperPrefab());
			return chopperObject.GetComponent<Chopper>();
		}
		chopperObject = (GameObject)Object.Instantiate(gameManager.getMultiplayerChopperPrefab(player ? 0 : 1));
		return chopperObject.GetComponent<Chopper>();
	}

	/// <summary>
	/// Stops camera, highlight and music, switches to LOST and opens the result panel after 0.5 s.
	/// Endless deaths report the score and chapter deaths report the level title. adsCounter 4, 8,
	/// 12 triggers an extra interstitial besides the delayed check at 0.6 s.
	/// </summary>
	public void handlePlayerDied(Chopper chopper)
	{
		cameraMoving.stop();
		hideHglight();
		guiController.audio.Stop();
		currentState = GameState.LOST;
		showDeleyedAdd(addDelayVal);
		StartCoroutine(scheduledShowFinalPanel(0.5f));
		int val = currentLevel.isEndless() ? currentLevel.getCurrentPoints() : 0;
		string content = string.Empty;
		if (currentLevel.isEndless())
		{
			content = "Scored " + val + " in endless mode!";
		}
		else
		{
			content = "Stunning crash on " + currentLevel.getLevelTitle() + "!";
		}
		handleEveryplayEnded(content, 1.6f);
		adsCounter++;
		if (adsCounter % 4 == 0)
		{
			MyAdsManager.Instance.ShowAds(eMyAdsTypes.INTERSTITIAL);
		}
	}

	/// <summary>
	/// Endless single player updates the best score, pays money for the points and shows the
	/// endless result. Multiplayer stops here. Chapters count the loss: with lostsToVideo 5, the
	/// sixth straight loss offers a skip video if one is loaded and resets the count, but not on
	/// the last level. With no loaded video, one is cached.
	/// </summary>
	protected IEnumerator scheduledShowFinalPanel(float time)
	{
		yield return new WaitForSeconds(time);
		guiController.hideResults();
		playDie();
		StartCoroutine(scheduledHideBottomBar(1f));
		if (currentLevel.isEndless() && !playingMultiplayer)
		{
			int currP = currentLevel.getCurrentPoints();
			if (currP > gameManager.getBestResult())
			{
				gameManager.setBestResult(currP);
			}
			int moneyEarned = currentLevel.getMoneyForStars(currP);
			guiController.showEndlessResult(currP, gameManager.getBestResult(), gameManager.getCurrentMoney(), moneyEarned);
			gameManager.increaseMoney(moneyEarned);
			guiController.showTotalMoney(gameManager.getCurrentMoney(), false);
		}
		else
		{
			if (playingMultiplayer)
			{
				yield break;
			}
			// A value of -1 from getStarsForLevel marks a level that has never been finished.
			bool nextAvailable = gameManager.getStarsForLevel(gameManager.getCurrentLevelIndex()) != -1;
			currentLosts++;
			Debug.Log("Current losts: " + currentLosts);
			bool propose = currentLosts > lostsToVideo && gameManager.hasVideo();
			if (propose)
			{
				currentLosts = 0;
				propose = propose && gameManager.currentLevelIndex < gameManager.levels.Length - 1;
			}
			else if (!gameManager.hasVideo())
			{
				gameManager.cacheVideo();
			}
			float bestTimeForKey = gameManager.getBestTimeForKey(currentLevel.levelKey);
			// A stored best time of -1 means none, shown as "?".
			string timeS = bestTimeForKey == -1f ? "?" : formatTime(bestTimeForKey);
			guiController.showLostPanel(timeS, nextAvailable, propose, currentLevel.levelTitle);
		}
	}

	public void showEndlessLeaderboard()
	{
		gameManager.showEndlessLeaderboard();
	}

	public void showCurrentLeaderboard()
	{
		gameManager.showCurrentLeaderboard();
	}

	/// <summary>
	/// Raises the loss threshold and plays the video. A return value of 0 from showVideo skips at
	/// once instead of waiting for onVideoCompleted.
	/// </summary>
	public void watchToSkip()
	{
		videoState = VideoState.WATCH_TO_SKIP;
		Debug.Log("Checking video");
		if (gameManager.hasVideo())
		{
			Debug.Log("Showing video");
			lostsToVideo++;
			if (gameManager.showVideo() == 0)
			{
				handleSkipped();
			}
		}
	}

	/// <summary>
	/// Marks the level completed with 0 stars, unlocks the next level's button and moves on like a
	/// win.
	/// </summary>
	protected void handleSkipped()
	{
		Debug.Log("HAndling skipped level");
		gameManager.setCurrentLevelCompleted(0);
		levelsSelectHandler.enableNextLevel(gameManager.getCurrentLevelIndex(), gameManager.getCurrentLevelType());
		internalPlayNext();
	}

	public void handleLostVictim()
	{
		Debug.Log("HANDLE LOST VICTIM");
		currentChopper.handleDied(false, 0, true);
	}

	/// <summary>
	/// In online play a pickup by the local chopper is sent at once, so the opponent sees the new
	/// collected index without waiting for the periodic send.
	/// </summary>
	public void onVictimCollected(Chopper chopper)
	{
		playPoint();
		if (chopper != opponentChopper && playingMultiplayer && online)
		{
			multiplayerController.sendMyUpdate(currentChopper.transform.position.x, currentChopper.transform.position.y, currentChopper.getCurrentMoveSpeed(), currentChopper.getCurrentState(), ((TwoPlayerEndlessLevel)currentLevel).getPrevMountainCollectedIndex());
		}
		updatePoints();
	}

	protected void stopOpponentChopper()
	{
		if (opponentChopper != null)
		{
			opponentChopper.setStopped();
		}
	}

	public void shareChaptersResult()
	{
		gameManager.shareChaptersResult(gameManager.getCurrentLevelIndex() + 1);
	}

	public void shareEndlessResult()
	{
		gameManager.shareEndlessResult(currentLevel.getCurrentPoints());
	}

	/// <summary>
	/// Interstitials show on odd level numbers from 3: 3, 5, 7 and so on. A new best time is saved
	/// and submitted, and level achievements are checked only then, at indices 9, 19, 39 and 51.
	/// </summary>
	public void handleGameFinished()
	{
		int levelNumber = gameManager.getCurrentLevelIndex() + 1;
		Debug.Log("################: " + levelNumber);
		if (levelNumber >= 3 && levelNumber % 2 != 0)
		{
			MyAdsManager.Instance.ShowAds(eMyAdsTypes.INTERSTITIAL);
		}
		currentLosts = 0;
		currentState = GameState.WIN;
		guiController.audio.Stop();
		guiController.hideResults();
		playClip(victoryClip);
		float bestTimeForKey = gameManager.getBestTimeForKey(currentLevel.levelKey);
		bool newRecord = false;
		if (bestTimeForKey == -1f || timePlay < bestTimeForKey)
		{
			newRecord = true;
			gameManager.setBestTimeForKey(currentLevel.levelKey, timePlay);
			bestTimeForKey = timePlay;
			gameManager.sendCurrentTimeResult(timePlay);
			if (!playingMultiplayer)
			{
				if (gameManager.getCurrentLevelIndex() == 9)
				{
					unlockAchievement(AchievementId.LEVELS10);
				}
				else if (gameManager.getCurrentLevelIndex() == 19)
				{
					unlockAchievement(AchievementId.LEVELS20);
				}
				else if (gameManager.getCurrentLevelIndex() == 39)
				{
					unlockAchievement(AchievementId.LEVELS40);
				}
				else if (gameManager.getCurrentLevelIndex() == 51)
				{
					unlockAchievement(AchievementId.LEVELS52);
				}
				if (gameManager.allFinishedWith3Stars())
				{
					unlockAchievement(AchievementId.ALL_3_STARS);
				}
			}
		}
		// The finish position is sent at once. When the opponent has not finished, the win count
		// rises and the method returns before the chapter reward code.
		if (playingMultiplayer)
		{
			multiplayerController.sendMyUpdate(currentChopper.transform.position.x, currentChopper.transform.position.y, currentChopper.getCurrentMoveSpeed(), currentChopper.getCurrentState(), ((TwoPlayerEndlessLevel)currentLevel).getPrevMountainCollectedIndex());
			guiController.showEndMultiplayer(opponentFinished, formatTime(timePlay), formatTime(bestTimeForKey));
			guiController.hideBackFromMultiplayer();
			if (!opponentFinished)
			{
				int res = gameManager.increaseMultiplayerWins();
				sendCurrentPointResult(getMultiplayerWinsTableId(), res);
				return;
			}
		}
		else
		{
			int starsForLevel = gameManager.getStarsForLevel(gameManager.getCurrentLevelIndex());
			int starsNumber = getStarsNumber(timePlay);
			// Never finished (stars ≤ 0) pays the full reward. Beating the old stars pays the
			// difference: if getMoneyForStars gave 30 for 3 stars and 20 for 2, going from 2 to 3
			// pays 10. Not beating them pays 1 + round(reward × 0.2): 20 gives 5. A new record
			// then adds 6, and the level index is added too.
			int moneyEarned = ((starsForLevel <= 0) ? currentLevel.getMoneyForStars(starsNumber) : ((starsNumber <= starsForLevel) ? (1 + Mathf.RoundToInt(currentLevel.getMoneyForStars(starsNumber) * nextLevelFinishMoneyFactor)) : (currentLevel.getMoneyForStars(starsNumber) - currentLevel.getMoneyForStars(starsForLevel))));
			if (newRecord)
			{
				moneyEarned += newRecordMoneyPremium;
			}
			moneyEarned += gameManager.getCurrentLevelIndex();
			if (gameManager.setCurrentLevelCompleted(starsNumber))
			{
				updateLevelButtonStars(gameManager.getCurrentLevelIndex(), gameManager.getCurrentLevelType(), true, starsNumber);
			}
			levelsSelectHandler.enableNextLevel(gameManager.getCurrentLevelIndex(), gameManager.getCurrentLevelType());
			guiController.showLevelFinished(formatTime(timePlay), formatTime(bestTimeForKey), starsNumber, gameManager.getCurrentMoney(), moneyEarned);
			gameManager.increaseMoney(moneyEarned);
			guiController.showTotalMoney(gameManager.getCurrentMoney(), false);
			string content = "Finished " + currentLevel.getLevelTitle() + " in " + formatTime(timePlay) + "!";
			handleEveryplayEnded(content, 3f);
			hideAndroidBottomBar();
		}
	}

	protected bool everyplayEnabled()
	{
		// Recording needs both the SDK's support and the player's recording setting.
		return everyplayActive && gameManager.everyplayActive;
	}

	/// <summary>
	/// Marks the recording for stopping even when recording is off. With recording on, it tags the
	/// content and shows thumbnails, and the stop runs after timeout unless sharing already stopped
	/// it.
	/// </summary>
	protected void handleEveryplayEnded(string content, float timeout)
	{
		Debug.Log("Stop recording!");
		shouldStopRecording = true;
		if (everyplayEnabled())
		{
			Everyplay.SetMetadata("content", content);
			setThumbnailsActive(true);
			StartCoroutine(scheduledStopRecording(timeout));
		}
	}

	private IEnumerator scheduledStopRecording(float time)
	{
		yield return new WaitForSeconds(time);
		if (shouldStopRecording)
		{
			shouldStopRecording = false;
			stopRecording();
		}
	}

	protected void showDeleyedAdd(float time)
	{
		StartCoroutine(showScheduledAdd(time));
	}

	private IEnumerator showScheduledAdd(float time)
	{
		yield return new WaitForSeconds(time);
		gameManager.showInterstitialIfNeeded();
	}

	private IEnumerator scheduledWin(float time)
	{
		yield return new WaitForSeconds(time);
		currentState = GameState.WIN;
		currentChopper.setFinished();
	}

	public string getMultiplayerWinsTableId()
	{
		return androidMultiplayerLeaderboard;
	}

	protected void sendCurrentTimeResult(string tableId, float res)
	{
	}

	protected void sendCurrentPointResult(string tableId, int res)
	{
	}

	protected int getStarsNumber(float time)
	{
		return currentLevel.getStarsForTime(time);
	}

	/// <summary>
	/// P toggles Time.timeScale between 0 and 1. Input is gathered twice, once for player 0 and
	/// then, with all flags reset, for player 1 when an opponent chopper exists.
	/// </summary>
	protected void handleInput()
	{
		if (Input.GetKeyDown(KeyCode.P))
		{
			if (Time.timeScale > 0f)
			{
				Time.timeScale = 0f;
			}
			else
			{
				Time.timeScale = 1f;
			}
		}

		if (inputHandlers == null)
			return;

		bool leftUp = false;
		bool rightUp = false;
		bool leftPressed = false;
		bool rightPressed = false;
		bool rightHold = false;
		bool leftHold = false;

		for (int i = 0; i < inputHandlers.Length; i++)
		{
			if (inputHandlers[i].playerId == 0)
			{
				leftHold |= inputHandlers[i].directionHold(Direction.LEFT);
				rightHold |= inputHandlers[i].directionHold(Direction.RIGHT);
				leftPressed |= inputHandlers[i].directionPressed(Direction.LEFT);
				rightPressed |= inputHandlers[i].directionPressed(Direction.RIGHT);
				leftUp |= inputHandlers[i].directionReleased(Direction.LEFT);
				rightUp |= inputHandlers[i].directionReleased(Direction.RIGHT);
			}
		}

		if (guiController.isTutorialShown() && (leftPressed || rightPressed))
		{
			guiController.hideTutorial();
		}

		if (guiController.isBoostTutorialShown())
		{
			if (leftPressed || rightPressed)
			{
				boostCounter++;
				if (boostCounter == 3)
				{
					guiController.hideBoostTutorial();
				}
			}
		}

		handleActionsFromInput(leftPressed, rightPressed, leftHold, rightHold, leftUp, rightUp, currentChopper, 0);

		if (opponentChopper != null)
		{
			leftUp = (rightUp = (rightPressed = (leftPressed = (rightHold = (leftHold = false)))));
			for (int j = 0; j < inputHandlers.Length; j++)
			{
				if (inputHandlers[j].playerId == 1)
				{
					leftHold |= inputHandlers[j].directionHold(Direction.LEFT);
					rightHold |= inputHandlers[j].directionHold(Direction.RIGHT);
					leftPressed |= inputHandlers[j].directionPressed(Direction.LEFT);
					rightPressed |= inputHandlers[j].directionPressed(Direction.RIGHT);
					leftUp |= inputHandlers[j].directionReleased(Direction.LEFT);
					rightUp |= inputHandlers[j].directionReleased(Direction.RIGHT);
				}
			}
			handleActionsFromInput(leftPressed, rightPressed, leftHold, rightHold, leftUp, rightUp, opponentChopper, 1);
		}
	}

	public void startCameraMove()
	{
		cameraMoving.startMove(currentChopper.transform);
	}

	/// <summary>
	/// A new press turns the chopper to face that side while the other side is not held. Holding
	/// one side flies that way. When both are held, the side pressed first wins: press right, then
	/// add left, and it keeps flying right, with bothHold true. Releasing everything clears
	/// firstPressed and lets the chopper fall.
	/// </summary>
	protected void handleActionsFromInput(bool leftPressed, bool rightPressed, bool leftHold, bool rightHold, bool leftUp, bool rightUp, Chopper chopper, int ind)
	{
		bool bothHold = leftHold && rightHold;
		if (leftPressed && !rightHold)
		{
			guiController.hideArrows();
			chopper.watch(Direction.LEFT);
			if (!rightHold)
			{
				firstPressed[ind] = Direction.LEFT;
			}
		}
		else if (rightPressed && !leftHold)
		{
			guiController.hideArrows();
			chopper.watch(Direction.RIGHT);
			if (!leftHold)
			{
				firstPressed[ind] = Direction.RIGHT;
			}
		}
		else if (leftHold)
		{
			if (rightHold && firstPressed[ind] == Direction.RIGHT)
			{
				chopper.fly(Direction.RIGHT, bothHold);
				return;
			}
			firstPressed[ind] = Direction.LEFT;
			chopper.fly(Direction.LEFT, bothHold);
		}
		else if (rightHold)
		{
			if (leftHold && firstPressed[ind] == Direction.NONE)
			{
				chopper.fly(Direction.LEFT, bothHold);
				return;
			}
			firstPressed[ind] = Direction.RIGHT;
			chopper.fly(Direction.RIGHT, bothHold);
		}
		else
		{
			firstPressed[ind] = Direction.NONE;
			chopper.handleFall();
		}
	}

	/// <summary>
	/// For 12.345 s, scaled is 1234.5, giving seconds 12 and hundredths 34. Hundredths under 10 get
	/// a leading zero, so 3.07 s shows as "3" and "07".
	/// </summary>
	protected void updateTime(bool count)
	{
		if (count)
		{
			timePlay += Time.deltaTime;
		}
		float scaled = timePlay * 100f;
		int seconds = (int)(scaled / 100f);
		int hundredths = (int)(scaled - seconds * 100);
		string timeMs = (hundredths < 10) ? ("0" + hundredths) : hundredths.ToString();
		guiController.setTimeLabel(seconds.ToString(), timeMs);
	}

	/// <summary>
	/// Plays only when the source exists, the clip is set and sound is enabled in GameManager.
	/// Starting a new clip replaces the one playing on this source.
	/// </summary>
	protected void playClip(AudioClip clp)
	{
		if (audio != null && clp != null && gameManager.isPlayingSound())
		{
			audio.clip = clp;
			audio.Play();
		}
	}

	protected void stopClip()
	{
		if (audio.isPlaying)
		{
			audio.Stop();
		}
	}

	protected void playPoint()
	{
		playClip(pointClip);
	}

	protected void playDie()
	{
		// Uses the (clip, time) overload with no delay.
		StartCoroutine(scheduledPlayClip(lostClip, 0f));
	}

	private IEnumerator scheduledPlayClip(AudioClip clp, float time)
	{
		yield return new WaitForSeconds(time);
		playClip(clp);
	}

	/// <summary>
	/// Chapters show "collected/target". Multiplayer also shows the opponent's count against the
	/// same target. Endless shows only the current points.
	/// </summary>
	protected void updatePoints()
	{
		if (!currentLevel.isEndless() && !playingMultiplayer)
		{
			guiController.setPointsLabel(string.Format("{0}/{1}", currentLevel.getCurrentPoints(), currentLevel.getDestPoints()));
		}
		else if (playingMultiplayer)
		{
			guiController.setPointsLabel(string.Format("{0}/{1}", currentLevel.getCurrentPoints(), currentLevel.getDestPoints()));
			guiController.setOpponentPoints(string.Format("{0}/{1}", opponentPoints, currentLevel.getDestPoints()));
		}
		else
		{
			guiController.setPointsLabel(currentLevel.getCurrentPoints().ToString());
		}
	}

	/// <summary>
	/// The same split as updateTime with a colon: 3.5 s gives "3:50" and 2.03125 s gives "2:03".
	/// </summary>
	protected string formatTime(float val)
	{
		float scaled = val * 100f;
		int seconds = (int)(scaled / 100f);
		int hundredths = (int)(scaled - seconds * 100);
		string separator = ((hundredths >= 10) ? ":" : ":0");
		return string.Concat(seconds, separator, hundredths);
	}

	protected void resetTime()
	{
		timePlay = 0f;
		updateTime(false);
	}

	/// <summary>
	/// Sends position, move speed, state and the last collected mountain index at most once per
	/// multiplayerPositionTimeout, only in online matches.
	/// </summary>
	protected void handleSendingUpdates()
	{
		if (playingMultiplayer && online && currentChopper != null && Time.time - lastSentMessageTime >= multiplayerPositionTimeout)
		{
			lastSentMessageTime = Time.time;
			multiplayerController.sendMyUpdate(currentChopper.transform.position.x, currentChopper.transform.position.y, currentChopper.getCurrentMoveSpeed(), currentChopper.getCurrentState(), ((TwoPlayerEndlessLevel)currentLevel).getPrevMountainCollectedIndex());
		}
	}

	/// <summary>
	/// State changes of the local chopper are sent at once and reset the periodic timer. This
	/// message carries the fly speed where the periodic one carries the move speed.
	/// </summary>
	public void notifyChopperStateChanged(Chopper chopper, ChopperState st, float speed)
	{
		if (online && chopper == currentChopper)
		{
			lastSentMessageTime = Time.time;
			multiplayerController.sendMyUpdate(currentChopper.transform.position.x, currentChopper.transform.position.y, currentChopper.getCurrentFlySpeed(), currentChopper.getCurrentState(), ((TwoPlayerEndlessLevel)currentLevel).getPrevMountainCollectedIndex());
		}
	}

	/// <summary>
	/// A changed collected index gives the opponent exactly one point and marks that victim
	/// collected. Reaching the target stops the opponent and flags it as finished. The received
	/// position is applied only while the opponent chopper can move.
	/// </summary>
	public void UpdateReceived(string participantId, float posX, float posY, float speed, ChopperState state, int lastOpponentCollected)
	{
		if (opponentChopper != null)
		{
			if (lastOpponentCollected != lastCollectedByOpponentMountainIndex)
			{
				lastCollectedByOpponentMountainIndex = lastOpponentCollected;
				showVictimCollected(opponentChopper, lastCollectedByOpponentMountainIndex);
				opponentPoints++;
				if (opponentPoints == currentLevel.getDestPoints())
				{
					stopOpponentChopper();
					guiController.showLevelTitle("UPS...", 3f, 0, "OPPONENT FINISHED", true);
					opponentFinished = true;
				}
				updatePoints();
			}
			if (opponentChopper.canMove())
			{
				opponentChopper.setMoveTo(posX, posY, speed, state);
			}
		}
	}

	protected void showVictimCollected(Chopper chop, int index)
	{
		currentLevel.setVictimCollected(chop, index);
	}

	/// <summary>
	/// Saves the current state and any open panel so backFromConfirmToGame or refuseMultiplayer can
	/// restore both.
	/// </summary>
	public void showMultiplayerInterruptQuestion(string opponentName)
	{
		prevState = currentState;
		currentState = GameState.PAUSED;
		if (guiController.hasCurrentPanel())
		{
			guiController.saveCurrentPanel();
			guiController.hideCurrentPanel();
		}
		guiController.showMultiplayerInteruptionPanel(opponentName);
	}

	/// <summary>
	/// The refusal is sent first, and the room is left 0.1 s later.
	/// </summary>
	public void refuseMultiplayer()
	{
		currentState = prevState;
		guiController.hideCurrentPanel();
		guiController.backupPrevPanel();
		multiplayerController.sendRefuseMessage();
		// This set flag makes the coming LeftRoomConfirmed keep the level and skip the main menu
		// once, because the player stays where they were.
		dontGoTOMainMenu = true;
		StartCoroutine(scheduledLeaveRoom(0.1f));
	}

	private IEnumerator scheduledLeaveRoom(float time)
	{
		yield return new WaitForSeconds(time);
		multiplayerController.leaveRoom();
	}

	/// <summary>
	/// Starts the match only when this player has already confirmed. Otherwise confirmMultiplayer
	/// starts it later.
	/// </summary>
	public void onConfirmationReceived()
	{
		waitingForConfirmation = false;
		opponentConfirmed = true;
		if (meConfirmed)
		{
			guiController.hideCurrentPanel();
			setMultiplayerMode();
			onMakeMatchSuccess(hostingGame);
		}
	}

	public void onConfirmationRefused()
	{
		meConfirmed = false;
		waitingForConfirmation = false;
		guiController.showOpponentRefused();
		dontGoTOMainMenu = true;
		multiplayerController.leaveRoom();
	}

	public void backFromConfirmToGame()
	{
		meConfirmed = false;
		waitingForConfirmation = false;
		currentState = prevState;
		guiController.hideCurrentPanel();
		guiController.backupPrevPanel();
	}

	/// <summary>
	/// When the opponent has already confirmed, Time.timeScale is set back to 1, clearing a pause,
	/// and the match starts. Otherwise the waiting panel and the 30 s timeout begin.
	/// </summary>
	public void confirmMultiplayer()
	{
		meConfirmed = true;
		multiplayerController.sendConfirmMessage();
		if (opponentConfirmed)
		{
			Time.timeScale = 1f;
			guiController.hideCurrentPanel();
			setMultiplayerMode();
			onMakeMatchSuccess(hostingGame);
		}
		else
		{
			guiController.showWaitingForOpponentConfirmation();
			waitingForConfirmationStart = Time.time;
			waitingForConfirmation = true;
		}
	}

	protected void handleWaitForConfirmation()
	{
		// An unanswered confirmation is abandoned after confirmationTimeout, 30 s, and shown as a
		// refusal.
		if (waitingForConfirmation && Time.time - waitingForConfirmationStart > confirmationTimeout)
		{
			waitingForConfirmation = false;
			dontGoTOMainMenu = true;
			multiplayerController.leaveRoom();
			guiController.showOpponentRefused();
		}
	}

	public void backFromMultiplayer()
	{
		Debug.Log("LEaving multiplayer");
		multiplayerController.leaveRoom();
		guiController.hideBackFromMultiplayer();
		playingMultiplayer = false;
		online = false;
		backToMainMenu();
	}

	public void openInbox()
	{
		multiplayerController.startMatchFromInbox();
		guiController.hideCurrentPanel();
		StartCoroutine(scheduledShowMultiplayerPanel(1f));
	}

	private IEnumerator scheduledShowMultiplayerPanel(float time)
	{
		yield return new WaitForSeconds(time);
		guiController.showConnectingMultiplayerPanel(false);
	}

	public void PlayerFinished(string senderId, float finalTime)
	{
	}

	/// <summary>
	/// Resets both confirmations for the new request. PadLeft(10) puts leading spaces before names
	/// shorter than 10 characters and leaves longer names unchanged.
	/// </summary>
	public void onWantPlayMultiplier(bool host)
	{
		hostingGame = host;
		meConfirmed = false;
		opponentConfirmed = false;
		MultiplayerPlayer opponentData = multiplayerController.getOpponentData();
		opponentName = opponentData.playerName.PadLeft(10);
		showMultiplayerInterruptQuestion(opponentName);
	}

	/// <summary>
	/// Destroys the level and returns to the menu unless dontGoTOMainMenu asks to stay. The flag is
	/// cleared either way, so it applies only once.
	/// </summary>
	public void LeftRoomConfirmed()
	{
		Debug.Log("Left room confirmed");
		if (!dontGoTOMainMenu)
		{
			destroyLevel();
			showMainMenu();
		}
		dontGoTOMainMenu = false;
	}

	/// <summary>
	/// Counts each visit. Visits 3, 6, 9 and so on show the cash offer when a video is loaded.
	/// Other even visits, such as 2 and 4, or 6 without a video, hide it and show the rate button
	/// for players who have not rated.
	/// </summary>
	protected void showMainMenu()
	{
		playMusic(mainMusic);
		currentState = GameState.MAIN_MENU;
		showSelectedChopper();
		guiController.showMainMenu();
		mainMenuShown++;
		if (mainMenuShown % freeCashOfferFactor == 0 && gameManager.hasVideo())
		{
			guiController.showMainGetMoreCash(true);
			guiController.showRateMain(false);
		}
		else if (mainMenuShown % 2 == 0)
		{
			guiController.showMainGetMoreCash(false);
			if (gameManager.notRated())
			{
				guiController.showRateMain(true);
			}
		}
	}

	public void rateGame()
	{
		Application.OpenURL(rateUrl);
		gameManager.setRated();
		guiController.showRateMain(false);
	}

	/// <summary>
	/// Removes the opponent's chopper only when someone other than the local participant left.
	/// </summary>
	public void PlayerLeftRoom(string participantId)
	{
		if (participantId != multiplayerController.getMyParticipantId() && opponentChopper != null)
		{
			Object.Destroy(opponentChopper.gameObject);
			opponentChopper = null;
		}
	}

	public void backFromShopToMain()
	{
		guiController.hideShop();
		currentState = prevState;
	}

	/// <summary>
	/// Stores the state to return to. backFromShopToMain restores it.
	/// </summary>
	public void showShop()
	{
		guiController.showShop();
		prevState = currentState;
		currentState = GameState.SHOP;
	}

	private IEnumerator scheduledHideBottomBar(float time)
	{
		yield return new WaitForSeconds(time);
		hideAndroidBottomBar();
	}

	private IEnumerator scheduledReposition(float time)
	{
		yield return new WaitForSeconds(time);
		guiController.updateScreenPlacements();
	}

	/// <summary>
	/// Hides the navigation bar, then updates screen placements 1 s later.
	/// </summary>
	protected void hideAndroidBottomBar()
	{
		DisableSystemUI.DisableNavUI();
		StartCoroutine(scheduledReposition(1f));
	}

	/// <summary>
	/// On resume, the navigation bar is hidden again and placements are refreshed after 1 s.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus)
		{
			DisableSystemUI.DisableNavUI();
			StartCoroutine(scheduledReposition(1f));
		}
		Debug.Log("Pausing app! " + pauseStatus);
	}

	/// <summary>
	/// On gaining focus, the bar is hidden now and again after 1 s. Garbage collection is forced on
	/// every focus change.
	/// </summary>
	private void OnApplicationFocus(bool focusStatus)
	{
		Debug.Log("Application focus state changed: " + focusStatus);
		if (focusStatus)
		{
			hideAndroidBottomBar();
			StartCoroutine(scheduledHideBottomBar(1f));
		}
		System.GC.Collect();
	}
}
