/*
 * Drives the scene's panels and labels. showPanel keeps one current panel, dismissing the previous
 * one, while settings, shop, in-app and HUD panels come in on top without replacing it. Panels
 * holding a ScrolledArea are shown and hidden through it instead of through UIPanel. Timed effects
 * run as coroutines, and the counters titleToken, starsToken and moneyToken let a newer call
 * cancel an older coroutine, which compares its captured token after each wait and stops on a
 * mismatch. saveCurrentPanel and backupPrevPanel let a caller remember a panel and return to it
 * once.
 */
using UnityEngine;
using System.Collections;

/// <summary>The scene's panels and labels: one current panel, with popups and the HUD over it.</summary>
public class GUIController : MonoBehaviour {

	public UIPanel mainMenuPanel;
	public GameObject mainMenuBottomButtons;
	public GameObject mainMenuGetMoreCash;
	public GameObject mainMenuRate;
	public GameObject mainMenuEveryplay;
	public GameObject mainMenuNotificationSigns;
	public GameObject mainMenuRemoveAds;
	public SpriteText mainMenuRemoveAdsLabel;
	public SpriteText mainMenuMoneyLabel;

	public UIPanel levelsPanel;
	public SpriteText levelsBestLabel;
	public UIPanel selectModePanel;

	public UIPanel settingsPanel;
	public SpriteText settingsMusicLabel;
	public SpriteText settingsSoundLabel;
	public SpriteText settingsRecordingLabel;

	public UIPanel shopPanel;
	public SpriteText shopMoneyLabel;

	public UIPanel inAppsPanel;
	public GameObject inAppsButtons;
	public SpriteText inAppsProduct1Label;
	public SpriteText inAppsProduct2Label;
	public SpriteText inAppsProduct3Label;
	public SpriteText inAppsProgressLabel;
	public SpriteText inAppsMoneyLabel;

	public UIPanel blackPanel;

	/// <summary>The in-game HUD.</summary>
	public UIPanel resultsPanel;
	public SpriteText resultsTimeLabel;
	public SpriteText resultsPointsLabel;
	public SpriteText resultsOpponentLabel;
	public GameObject resultsArrows;
	public GameObject resultsBackFromMultiplayer;

	public UIPanel levelTitlePanel;
	public SpriteText levelTitleLabel;
	public SpriteText levelTitleHintLabel;
	public SpriteText levelTitleStarsLabel;

	public UIPanel countingPanel;
	public SpriteText countingLabel;

	public UIPanel levelFinishedPanel;
	public SpriteText levelFinishedTimeLabel;
	public SpriteText levelFinishedBestLabel;
	public SpriteText levelFinishedStarsLabel;
	public SpriteText levelFinishedMoneyLabel;
	public SpriteText levelFinishedEarnedLabel;

	public UIPanel lostPanel;
	public SpriteText lostTitleLabel;
	public SpriteText lostBestLabel;
	public GameObject lostNext;
	public GameObject lostSkip;

	public UIPanel endlessResultPanel;
	public SpriteText endlessResultPointsLabel;
	public SpriteText endlessResultBestLabel;
	public SpriteText endlessResultMoneyLabel;
	public SpriteText endlessResultEarnedLabel;

	public UIPanel endMultiplayerPanel;
	public SpriteText endMultiplayerTitleLabel;
	public SpriteText endMultiplayerTimeLabel;
	public SpriteText endMultiplayerBestLabel;

	public UIPanel multiplayerPanel;
	public SpriteText multiplayerLabel;
	public GameObject multiplayerButtons;

	/// <summary>Asks whether to race the opponent who joined.</summary>
	public UIPanel questionPanel;
	public SpriteText questionLabel;

	public UIPanel infoPanel;
	public SpriteText infoLabel;

	public UIPanel highlightPanel;

	public TutorialPanel tutorial;
	public BoostTutorialPanel boostTutorial;

	/// <summary>
	/// The panel put up by showPanel. Overlays shown through bringIn alone are not tracked here, so
	/// hideCurrentPanel leaves them and they need their own hide methods.
	/// </summary>
	protected UIPanel currentPanel;
	/// <summary>
	/// Set by saveCurrentPanel and used up once by backupPrevPanel.
	/// </summary>
	protected UIPanel savedPanel;
	/// <summary>
	/// Each counter is bumped when a newer call supersedes a running coroutine; the coroutine
	/// compares its captured copy and quits when they differ.
	/// </summary>
	protected int titleToken;
	protected int starsToken;
	/// <summary>
	/// Stars of the last finished level, kept so showStarsImmediatelly can jump straight to the
	/// final count.
	/// </summary>
	protected int finishedStars;
	protected int moneyToken;
	/// <summary>
	/// Last amount written to the money labels, possibly a mid-animation value; the next animation
	/// starts counting from it.
	/// </summary>
	protected int shownMoney;

	/// <summary>Panels with a ScrolledArea show through it.</summary>
	protected void bringIn(UIPanel p) {
		// GetComponent runs on every call, so the path taken depends only on whether the panel
		// carries a ScrolledArea at that moment.
		ScrolledArea area = p.GetComponent<ScrolledArea>();
		if (area != null) {
			area.show();
		}
		else {
			p.BringIn();
		}
	}

	protected void dismiss(UIPanel p) {
		ScrolledArea area = p.GetComponent<ScrolledArea>();
		if (area != null) {
			area.hide();
		}
		else {
			p.Dismiss();
		}
	}

	protected void showPanel(UIPanel p) {
		// Showing the panel that is already current skips the dismiss and only brings it in again.
		if (currentPanel != p) {
			hideCurrentPanel();
		}
		currentPanel = p;
		bringIn(p);
	}

	public void hideCurrentPanel() {
		// Nothing happens when no panel is current, so a second call does nothing.
		if (currentPanel != null) {
			dismiss(currentPanel);
			currentPanel = null;
		}
	}

	public bool hasCurrentPanel() {
		return currentPanel != null;
	}

	public void saveCurrentPanel() {
		savedPanel = currentPanel;
	}

	public void backupPrevPanel() {
		// The saved panel is restored only once: clearing it afterwards makes a second call do
		// nothing until saveCurrentPanel runs again.
		if (savedPanel != null) {
			showPanel(savedPanel);
			savedPanel = null;
		}
	}

	protected string starsText(int stars) {
		// Negative counts clamp to zero, so a level stored as -1 reads "STARS 0/3".
		return "STARS " + Mathf.Max(0, stars) + "/3";
	}

	protected void setText(SpriteText label, bool show, string text) {
		// The text is written even when the label ends up hidden, so it is already current if the
		// label is shown later.
		label.Text = text;
		label.gameObject.SetActive(show);
	}

	public void showMainMenu() {
		showPanel(mainMenuPanel);
	}

	public void showBottomButtons() {
		mainMenuBottomButtons.SetActive(true);
	}

	public void showMainGetMoreCash(bool show) {
		mainMenuGetMoreCash.SetActive(show);
	}

	public void showRateMain(bool show) {
		mainMenuRate.SetActive(show);
	}

	public void showEveryplayCommunity() {
		mainMenuEveryplay.SetActive(true);
	}

	public void showNotificationSigns(bool show) {
		mainMenuNotificationSigns.SetActive(show);
	}

	public void showLevelsSelectPanel(int bestResult) {
		levelsBestLabel.Text = "BEST " + bestResult;
		showPanel(levelsPanel);
	}

	public void showSelectMode() {
		showPanel(selectModePanel);
	}

	public void showSettings(bool music, bool sound, bool recording) {
		updateSettings(music, sound);
		updateRecordingSettings(recording);
		// Brought in as an overlay: currentPanel is neither dismissed nor changed.
		bringIn(settingsPanel);
	}

	public void updateSettings(bool music, bool sound) {
		settingsMusicLabel.Text = "MUSIC " + (music ? "ON" : "OFF");
		settingsSoundLabel.Text = "SOUND " + (sound ? "ON" : "OFF");
	}

	public void updateRecordingSettings(bool recording) {
		settingsRecordingLabel.Text = "RECORDING " + (recording ? "ON" : "OFF");
	}

	public void hideSettings() {
		dismiss(settingsPanel);
	}

	public void showShop() {
		bringIn(shopPanel);
	}

	public void hideShop() {
		dismiss(shopPanel);
	}

	public void showInApps() {
		bringIn(inAppsPanel);
	}

	public void hideInApps() {
		dismiss(inAppsPanel);
	}

	public void showAndHideBlack(float seconds) {
		// Uses BringIn directly, bypassing any ScrolledArea, and has no token, so with overlapping
		// calls the earliest timer dismisses the panel.
		blackPanel.BringIn();
		StartCoroutine(scheduledHideBlack(seconds));
	}

	IEnumerator scheduledHideBlack(float seconds) {
		yield return new WaitForSeconds(seconds);
		blackPanel.Dismiss();
	}

	/// <summary>Nothing to place: the host's screen keeps one size.</summary>
	public void updateScreenPlacements() {
	}

	/// <summary>Sets every money label; animate counts to it over half a second.</summary>
	public void showTotalMoney(int money, bool animate) {
		// Bumping the token first stops any animation still running, including when the new amount
		// is set without animation.
		moneyToken++;
		if (animate) {
			// Counts from the last shown value, not from a stored balance.
			StartCoroutine(animateMoney(shownMoney, money, moneyToken));
		}
		else {
			setMoney(money);
		}
	}

	IEnumerator animateMoney(int from, int to, int token) {
		// Ten steps 0.05 seconds apart, so the count takes half a second. Multiplying before the
		// integer division keeps the steps even: 100 to 200 shows 110, 120 and so on up to 200,
		// and 0 to 5 shows 0, 1, 1, 2, 2, 3, 3, 4, 4, 5.
		for (int i = 1; i <= 10; i++) {
			yield return new WaitForSeconds(0.05f);
			// Checked after each wait, so a newer showTotalMoney call ends this loop before it
			// writes a stale value.
			if (token != moneyToken) {
				yield break;
			}
			setMoney(from + (to - from) * i / 10);
		}
	}

	protected void setMoney(int money) {
		shownMoney = money;
		// The main menu, shop and in-app labels always show the same amount.
		mainMenuMoneyLabel.Text = shopMoneyLabel.Text = inAppsMoneyLabel.Text = "$" + money;
	}

	public void showInAppsButtons(bool available, bool adsActive) {
		inAppsButtons.SetActive(available);
		// The remove-ads button needs billing available and ads still active.
		mainMenuRemoveAds.SetActive(available && adsActive);
	}

	public void hideRemoveAds(string message, bool showButton) {
		mainMenuRemoveAdsLabel.Text = message;
		mainMenuRemoveAds.SetActive(showButton);
	}

	public void showProductPrices(string[] prices, string[] labels) {
		SpriteText[] products = { inAppsProduct1Label, inAppsProduct2Label, inAppsProduct3Label };
		// Stops at the shorter of the three labels and prices. labels is indexed the same way, so
		// it needs at least as many entries as are filled.
		for (int i = 0; i < products.Length && i < prices.Length; i++) {
			products[i].Text = labels[i] + " " + prices[i];
		}
	}

	public void showInAppsProgress(bool show, string message) {
		setText(inAppsProgressLabel, show, message);
	}

	public void scheduledShowProgress(bool show, string message, float seconds) {
		// Not cancellable: each call applies its message after its own delay, even if a later call
		// has already run.
		StartCoroutine(showProgressAfter(show, message, seconds));
	}

	IEnumerator showProgressAfter(bool show, string message, float seconds) {
		yield return new WaitForSeconds(seconds);
		showInAppsProgress(show, message);
	}

	public void showResults(bool points, bool time, bool multiplayer) {
		resultsPointsLabel.gameObject.SetActive(points);
		resultsTimeLabel.gameObject.SetActive(time);
		resultsOpponentLabel.gameObject.SetActive(multiplayer);
		// Arrows come back on every time the HUD is shown; hideArrows removes them until the next
		// call.
		resultsArrows.SetActive(true);
		// Brought in directly, outside currentPanel, so panel changes through showPanel do not
		// dismiss the HUD.
		resultsPanel.BringIn();
	}

	public void hideResults() {
		resultsPanel.Dismiss();
	}

	public void hideArrows() {
		resultsArrows.SetActive(false);
	}

	public void showBackFromMultiplayer() {
		resultsBackFromMultiplayer.SetActive(true);
	}

	public void hideBackFromMultiplayer() {
		resultsBackFromMultiplayer.SetActive(false);
	}

	public void setTimeLabel(string seconds, string hundredths) {
		// The parts are joined as given, so "12" and "05" read "12.05"; any padding is up to the
		// caller.
		resultsTimeLabel.Text = seconds + "." + hundredths;
	}

	public void setPointsLabel(string points) {
		resultsPointsLabel.Text = points;
	}

	public void setOpponentPoints(string points) {
		resultsOpponentLabel.Text = "OPPONENT " + points;
	}

	/// <summary>Shows the title for the given seconds; the stars only with the icon.</summary>
	public void showLevelTitle(string title, float seconds, int stars, string hint, bool showIcon) {
		levelTitleLabel.Text = title;
		levelTitleHintLabel.Text = hint;
		setText(levelTitleStarsLabel, showIcon, starsText(stars));
		levelTitlePanel.BringIn();
		// Pre-increment passes the new token, so only this call's timer may hide the title.
		StartCoroutine(scheduledHideMessage(seconds, ++titleToken));
	}

	IEnumerator scheduledHideMessage(float seconds, int token) {
		yield return new WaitForSeconds(seconds);
		// A newer title or a hideMessage call has changed the token, so this timer leaves the
		// panel alone.
		if (token == titleToken) {
			hideMessage();
		}
	}

	public void hideMessage() {
		// Bumping the token cancels any pending timed hide.
		titleToken++;
		levelTitlePanel.Dismiss();
	}

	public void showCountingPanel(string text) {
		showCount(text);
		showPanel(countingPanel);
	}

	public void showCount(string text) {
		countingLabel.Text = text;
	}

	public void showTutorial() {
		tutorial.showTutorial();
	}

	public void hideTutorial() {
		tutorial.hideTutorial();
	}

	public bool isTutorialShown() {
		return tutorial.isShown();
	}

	public void showBoostTutorial() {
		boostTutorial.showTutorial();
	}

	public void hideBoostTutorial() {
		boostTutorial.hideTutorial();
	}

	public bool isBoostTutorialShown() {
		return boostTutorial.isShown();
	}

	/// <summary>Hiding puts the highlight back under this object, out of the level.</summary>
	public void showHiglight(Vector3 position, Transform parent, bool show) {
		if (show) {
			highlightPanel.transform.parent = parent;
			// The parent is set before the position, which is in world space, so the highlight
			// then follows the parent while shown.
			highlightPanel.transform.position = position;
			highlightPanel.BringIn();
		}
		else {
			highlightPanel.Dismiss();
			// Reparented after dismissing, so it stops following the former parent.
			highlightPanel.transform.parent = transform;
		}
	}

	/// <summary>The stars come in one by one, 0.3 seconds apart.</summary>
	public void showLevelFinished(string time, string best, int stars, int money, int earned) {
		levelFinishedTimeLabel.Text = "TIME " + time;
		levelFinishedBestLabel.Text = "BEST " + best;
		levelFinishedMoneyLabel.Text = "$" + money;
		levelFinishedEarnedLabel.Text = "+$" + earned;
		finishedStars = stars;
		showPanel(levelFinishedPanel);
		// Pre-increment gives this run a fresh token and cancels any star animation still running.
		StartCoroutine(animateStars(stars, ++starsToken));
	}

	IEnumerator animateStars(int stars, int token) {
		// Shows 0 through stars, one value every 0.3 seconds: for 2 stars it writes 0/3, 1/3 and
		// 2/3 over 0.9 seconds. The token is rechecked after each wait, so showStarsImmediatelly
		// ends the loop.
		for (int i = 0; i <= stars && token == starsToken; i++) {
			levelFinishedStarsLabel.Text = starsText(i);
			yield return new WaitForSeconds(0.3f);
		}
	}

	public void showStarsImmediatelly() {
		// Cancels the animation before writing the final count, so the loop cannot overwrite it
		// afterwards.
		starsToken++;
		levelFinishedStarsLabel.Text = starsText(finishedStars);
	}

	public void showLostPanel(string bestTime, bool nextAvailable, bool offerSkip, string title) {
		lostTitleLabel.Text = title;
		lostBestLabel.Text = "BEST " + bestTime;
		lostNext.SetActive(nextAvailable);
		lostSkip.SetActive(offerSkip);
		showPanel(lostPanel);
	}

	public void showEndlessResult(int points, int best, int money, int earned) {
		endlessResultPointsLabel.Text = "POINTS " + points;
		endlessResultBestLabel.Text = "BEST " + best;
		endlessResultMoneyLabel.Text = "$" + money;
		endlessResultEarnedLabel.Text = "+$" + earned;
		showPanel(endlessResultPanel);
	}

	public void showEndMultiplayer(bool opponentFinished, string time, string best) {
		// True means the opponent finished first; false shows the win message.
		endMultiplayerTitleLabel.Text = opponentFinished ? "OPPONENT FINISHED FIRST" : "YOU WIN!";
		endMultiplayerTimeLabel.Text = "TIME " + time;
		endMultiplayerBestLabel.Text = "BEST " + best;
		showPanel(endMultiplayerPanel);
	}

	/// <summary>While connecting, without the race choices.</summary>
	public void showConnectingMultiplayerPanel(bool connecting) {
		showMultiplayer(connecting ? "CONNECTING..." : "CHOOSE A RACE", !connecting);
	}

	public void showMultiplayerConnected() {
		showMultiplayer("CONNECTED", true);
	}

	public void showWaitingForConnection() {
		showMultiplayer("WAITING FOR OPPONENT...", false);
	}

	public void showMultiplayerConnectionProblem() {
		showMultiplayer("CONNECTION PROBLEM", false);
	}

	protected void showMultiplayer(string message, bool choices) {
		// choices toggles the race buttons. Every multiplayer state goes through showPanel, so
		// this panel replaces whatever was current.
		multiplayerLabel.Text = message;
		multiplayerButtons.SetActive(choices);
		showPanel(multiplayerPanel);
	}

	public void setConnectionMessage(string message) {
		// Changes only the text; the panel stays shown or hidden as it is.
		multiplayerLabel.Text = message;
	}

	public void showMultiplayerInteruptionPanel(string opponentName) {
		// The opponent's name goes into the prompt as given.
		questionLabel.Text = opponentName + " WANTS TO RACE";
		showPanel(questionPanel);
	}

	public void showWaitingForOpponentConfirmation() {
		infoLabel.Text = "WAITING FOR OPPONENT...";
		showPanel(infoPanel);
	}

	public void showOpponentRefused() {
		infoLabel.Text = "OPPONENT REFUSED";
		showPanel(infoPanel);
	}
}
