/*
 * Drives menus, shop, settings, store purchases, ads, the cross promotion, leaderboards, sharing
 * and achievements through TestHost command scripts, then searches the text the host prints.
 * Helpers end a level without playing it: win calls the level's private finish handler by
 * reflection, crash kills the chopper as an obstacle would, and atLevel widens the level list so
 * any index can be started. count tells how often a line such as the interstitial message appears.
 * Static state that could outlive a test, such as GoogleIAB.testPays, is restored in finally.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The menus and services through the host's scene, then their rules.</summary>
public class MenuTests
{
	/// <summary>
	/// The line the host prints when an interstitial is shown; deaths and wins are measured by how
	/// often it appears.
	/// </summary>
	const string interstitial = "Interstitial shown";

	static GameManager manager { get { return GameManager.getGameManager(); } }

	static int count(string text, string part)
	{
		// Splitting on the whole part gives one more piece than there are matches. For example, "a
		// x b x" split on " x" gives 3 pieces, so the count is 2.
		return text.Split(part).Length - 1;
	}

	/// <summary>The level ends as a landing on its destination ends it.</summary>
	static string win(TestHost t)
	{
		object level = Host.get(t.engine, "currentLevel");
		// handleFinishedLevel is not public, so it is found with NonPublic binding and invoked on
		// the current level inside during, which returns that call's output. The wait then lets
		// the win panel arrive.
		return t.during(() => typeof(ChopperLevel).GetMethod("handleFinishedLevel", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(level, null)) + t.run("wait 1");
	}

	/// <summary>The chopper explodes as on an obstacle, and the lost panel comes.</summary>
	static string crash(TestHost t)
	{
		// The 1.5 s wait covers the delay before the lost panel, so the state reads LOST
		// afterwards.
		return t.during(() => t.engine.currentChopper.handleDied(true, 0)) + t.run("wait 1.5");
	}

	/// <summary>A game at chapter level `index`, the levels and map buttons the scene lacks copied from its own.</summary>
	static TestHost atLevel(int index)
	{
		TestHost t = new TestHost();
		GameObject[] levels = manager.levels;
		// The array grows only when the index is past its end. New slots repeat the last level:
		// with 3 levels and index 51, entries 3 to 51 are all copies of level 2, and each gets a
		// new select button.
		manager.levels = new GameObject[Math.Max(levels.Length, index + 1)];
		for (int i = 0; i < manager.levels.Length; i++)
		{
			manager.levels[i] = levels[Math.Min(i, levels.Length - 1)];
			if (i >= levels.Length) t.engine.levelsSelectHandler.addButton(t.engine, i, LevelType.NORMAL, true, -1);
		}
		manager.setCurrentLevel(index, LevelType.NORMAL);
		// continueGame starts whichever level setCurrentLevel picked.
		t.run("click GameEngine continueGame", "wait 1");
		return t;
	}

	/// <summary>
	/// With 60 money, chopper 2 at 150 is refused with lockedClip and no charge, while chopper 1 at
	/// 50 plays boughtClip and leaves 10. Adding 150 buys chopper 2 and reports the all-choppers
	/// progress, which the first purchase did not. Selecting chopper 1 returns to the main menu,
	/// flies in level 1, and is still the menu chopper after a restart.
	/// </summary>
	[Fact]
	public void theShopSellsChoppersAndTheSelectedOneFliesInTheNextRuns()
	{
		using (TestHost t = new TestHost())
		{
			manager.increaseMoney(60);
			t.run("click GameEngine showShop", "click chopperCircle2 buyChopper", "wait 0.6");
			Assert.Equal(GameState.SHOP, t.state);
			Assert.Equal("lockedClip", t.engine.audio.clip.name);
			Assert.Equal(60, manager.getCurrentMoney());
			string bought = t.run("click chopperCircle1 buyChopper", "wait 1", "screen");
			Assert.Equal(new Vector3(0, -0.5f, 0), GameObject.Find("shopList").transform.localPosition);
			Assert.Equal("boughtClip", t.engine.audio.clip.name);
			Assert.Contains("shopPanel: shopMoneyLabel \"$10\", circle \"CHOPPER 0 $0\", circle \"CHOPPER 1 $50\", circle \"CHOPPER 2 $150\", locked", bought);
			Assert.DoesNotContain("ach_all_choppers", bought);
			manager.increaseMoney(150);
			Assert.Contains("ReportProgress ach_all_choppers 100", t.run("click chopperCircle2 buyChopper"));
			Assert.DoesNotContain("shopPanel", t.run("click GameEngine backFromShopToMain", "screen"));
			Assert.Equal(GameState.MAIN_MENU, t.state);

			string menu = t.run("click GameEngine showShop", "click chopperCircle1 selectChopper", "screen");
			Assert.Equal(GameState.MAIN_MENU, t.state);
			Assert.Contains("menu chopper chopper1(Clone)", menu);
			Assert.DoesNotContain("shopPanel", menu);
			t.run(TestHost.toLevel1);
			Assert.Equal("chopper1(Clone)", t.engine.currentChopper.name);

			t.restart();
			Assert.True(manager.ownsAllChoppers());
			menu = t.run("screen");
			Assert.Contains("mainMenuMoneyLabel \"$10\"", menu);
			Assert.Contains("menu chopper chopper1(Clone)", menu);
		}
	}

	/// <summary>
	/// Music, sound and recording start on. Switching all three off stops the music at once, and
	/// confirming saves them, so they are still off after a restart. Turning music on and leaving
	/// by hideSettings plays it now but does not save it, so after the next restart music is silent
	/// again. With sound still off, a shop purchase plays no clip.
	/// </summary>
	[Fact]
	public void settingsAreShownSwitchedAndKeptOnlyWhenConfirmed()
	{
		using (TestHost t = new TestHost())
		{
			Assert.Contains("settingsMusicLabel \"MUSIC ON\", settingsSoundLabel \"SOUND ON\", settingsRecordingLabel \"RECORDING ON\"",
				t.run("click GameEngine showSettings", "screen"));
			string off = t.run("click GameEngine switchMusicOff", "click GameEngine switchSoundOff", "click GameEngine switchRecordingOff", "screen");
			Assert.Contains("\"MUSIC OFF\", settingsSoundLabel \"SOUND OFF\", settingsRecordingLabel \"RECORDING OFF\"", off);
			Assert.Contains("music stopped", off);
			t.run("click GameEngine confirmSettings");
			Assert.Equal(GameState.MAIN_MENU, t.state);

			t.restart();
			AudioSource music = t.engine.guiController.audio;
			Assert.False(music.isPlaying);
			Assert.Contains("\"MUSIC OFF\", settingsSoundLabel \"SOUND OFF\", settingsRecordingLabel \"RECORDING OFF\"",
				t.run("click GameEngine showSettings", "screen"));
			t.run("click GameEngine switchMusicOn", "click GameEngine hideSettings");
			Assert.True(music.isPlaying);
			t.run("click GameEngine showShop", "click chopperCircle1 buyChopper");
			Assert.False(t.engine.audio.isPlaying);

			t.restart();
			Assert.False(t.engine.guiController.audio.isPlaying);
		}
	}

	/// <summary>
	/// While GoogleIAB.testPays is false, every product and both ads options fail, leaving money at
	/// 0 and ads on. With it set, product2 adds 300 and removeAds succeeds. After a restart the
	/// remove-ads button is hidden and a crash shows no interstitial. The flag is static, so
	/// finally restores it even when an assert fails.
	/// </summary>
	[Fact]
	public void purchasesFailUnpaidAndPayOnlyWhenTheStorePays()
	{
		using (TestHost t = new TestHost())
		{
			Assert.Contains("inAppsPanel: inAppsButtons, inAppsProduct1Label \"100 COINS $100\", inAppsProduct2Label \"300 COINS $300\", inAppsProduct3Label \"1000 COINS $1000\"",
				t.run("wait 0.6", "click GameEngine getMoreMoney", "screen"));
			foreach (string product in new[] { "product1", "product2", "product3" })
			{
				Assert.Contains("inAppsProgressLabel \"OPERATION FAILED, PLEASE, TRY LATER\"", t.run("click GameEngine " + product, "screen"));
			}
			Assert.Contains("mainMenuRemoveAdsLabel \"TRY AGAIN LATER...\"", t.run("click GameEngine removeAds", "screen"));
			Assert.Contains("mainMenuRemoveAdsLabel \"NO PRODUCTS FOUND\"", t.run("click GameEngine restoreTransactions", "screen"));
			Assert.DoesNotContain("inAppsPanel", t.run("click GameEngine backFromInApps", "screen"));
			Assert.Equal(0, manager.getCurrentMoney());
			Assert.True(manager.adsActive);

			GoogleIAB.testPays = true;
			try
			{
				t.run("click GameEngine product2", "wait 1");
				Assert.Equal(300, manager.getCurrentMoney());
				Assert.Contains("mainMenuRemoveAdsLabel \"ADS REMOVED!\"", t.run("click GameEngine removeAds", "screen"));
			}
			finally
			{
				GoogleIAB.testPays = false;
			}
			t.restart();
			t.run("wait 0.6");
			Assert.False(manager.adsActive);
			Assert.False(t.engine.guiController.mainMenuRemoveAds.activeSelf);
			t.run(TestHost.toLevel1);
			Assert.DoesNotContain(interstitial, crash(t));
			Assert.Equal(GameState.LOST, t.state);
		}
	}

	[Fact]
	public void deathsShowInterstitials()
	{
		using (TestHost t = new TestHost())
		{
			t.run(TestHost.toLevel1);
			int[] shown = new int[4];
			for (int i = 0; i < 4; i++)
			{
				shown[i] = count(crash(t), interstitial);
				Assert.Equal(GameState.LOST, t.state);
				// Space on the lost panel restarts the level, so the next crash is a new death.
				t.run("press Space", "release Space", "wait 1");
			}
			// Each death shows the delayed interstitial; the 4th also the counted one.
			Assert.Equal(new[] { 1, 1, 1, 2 }, shown);
		}
	}

	/// <summary>
	/// The promo panel appears on each of three starts and is skipped each time; from the fourth
	/// start it is gone. A second host shows that following the promo once hides it on that start
	/// and on the next.
	/// </summary>
	[Fact]
	public void theCrossPromoShowsOnEachStartUntilSkippedThriceOrFollowed()
	{
		using (TestHost t = new TestHost())
		{
			for (int i = 0; i < 3; i++)
			{
				Assert.Contains("adPanel: adLabel \"TRY OUR SOCCER GAME\"", t.run("screen"));
				Assert.DoesNotContain("adPanel", t.run("click GameEngine skipAd", "screen"));
				// restart keeps saved progress, which is how the skips carry over so the fourth
				// start differs.
				t.restart();
			}
			Assert.DoesNotContain("adPanel", t.run("screen"));
		}
		using (TestHost t = new TestHost())
		{
			Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.soccerhit", t.run("click GameEngine showSoccer"));
			Assert.DoesNotContain("adPanel", t.run("screen"));
			t.restart();
			Assert.DoesNotContain("adPanel", t.run("screen"));
		}
	}

	/// <summary>
	/// Sign-in is reported between 1.9 and 2.1 s after start. A first win on level 1 reports a
	/// score to board_l1, and the leaderboard and achievement buttons open their screens. Winning
	/// the same level again reports no score but still reaches WIN.
	/// </summary>
	[Fact]
	public void recordsAndBoardsGoToGooglePlayGames()
	{
		using (TestHost t = new TestHost())
		{
			Assert.DoesNotContain("Signed in", t.run("wait 1.9"));
			Assert.Contains("Leaderboards signed in: True", t.run("wait 0.2"));
			t.run(TestHost.toLevel1);
			Assert.Matches("ReportScore board_l1 \\d+", win(t));
			Assert.Contains("ShowLeaderboardUI board_l1", t.run("click GameEngine showCurrentLeaderboard"));
			Assert.Contains("ShowLeaderboardUI board_endless", t.run("click GameEngine showEndlessLeaderboard"));
			Assert.Contains("ShowAchievementsUI", t.run("click GameEngine showAchievements"));
			t.run("press Escape", "release Escape", "wait 1");
			t.run(TestHost.toLevel1);
			Assert.DoesNotContain("ReportScore", win(t));
			Assert.Equal(GameState.WIN, t.state);
		}
	}

	/// <summary>
	/// With recording off nothing is recorded, and sharing opens a tweet carrying the level text
	/// instead. Rating opens rateUrl and hides the rate button. An endless run is ended by a crash
	/// if it is not already lost, and its share carries the points. The rate button stays hidden
	/// through the later main menu visits, which bring the count to 4.
	/// </summary>
	[Fact]
	public void sharingWithRecordingOffCarriesTheResultAndRatingStopsTheOffer()
	{
		using (TestHost t = new TestHost())
		{
			t.run("click GameEngine showSettings", "click GameEngine switchRecordingOff", "click GameEngine confirmSettings");
			Assert.DoesNotContain("Everyplay: recording", t.run(TestHost.toLevel1) + win(t) + t.run("wait 3"));
			Assert.Contains("OpenURL: https://twitter.com/intent/tweet?text=I%20finished%20level%201%21", t.run("click GameEngine shareLastRecording"));
			t.run("press Escape", "release Escape", "wait 1");
			GameObject rate = t.engine.guiController.mainMenuRate;
			Assert.True(rate.activeSelf);
			Assert.Contains("OpenURL: " + GameEngine.rateUrl, t.run("click GameEngine rateGame"));
			Assert.False(rate.activeSelf);

			t.run("click GameEngine playEndless", "wait 1", "press RightArrow", "wait 1", "release RightArrow", "wait 4");
			// The right-arrow flight may already have lost the run, so crash is called only when
			// it has not. Either way the points come from a lost run.
			if (t.state != GameState.LOST) crash(t);
			int points = ((ChopperLevel)Host.get(t.engine, "currentLevel")).getCurrentPoints();
			Assert.Contains("I%20scored%20" + points + "%20in%20endless%20mode", t.run("wait 1", "click GameEngine shareLastRecording"));
			t.run("press Escape", "release Escape", "wait 1", "click GameEngine handleMainMenuTap", "wait 1", "press Escape", "release Escape", "wait 1");
			Assert.Equal(4, (int)Host.get(t.engine, "mainMenuShown"));
			Assert.False(rate.activeSelf);
		}
	}

	/// <summary>
	/// A level starts recording. After a win, the recording ends only after about 2 s more, and the
	/// share names the level. The Space presses bring a new recording. Sharing a lost run ends that
	/// recording itself and titles it as a crash.
	/// </summary>
	[Fact]
	public void eachLevelIsRecordedAndSharedWithItsResult()
	{
		using (TestHost t = new TestHost())
		{
			Assert.Contains("Everyplay: recording", t.run(TestHost.toLevel1));
			Assert.DoesNotContain("Recording ended", win(t));
			Assert.Contains("Recording ended", t.run("wait 2.1"));
			Assert.Contains("Everyplay: sharing the last recording: Finished EASY TAKE OFF in ", t.run("click GameEngine shareLastRecording"));

			Assert.Contains("Everyplay: recording", t.run("press Space", "release Space", "wait 2", "press Space", "release Space", "wait 1"));
			crash(t);
			Assert.Equal(GameState.LOST, t.state);
			string shared = t.run("click GameEngine shareLastRecording");
			Assert.Contains("Recording ended", shared);
			Assert.Contains("Everyplay: sharing the last recording: Stunning crash on EASY TAKE OFF!", shared);
		}
	}

	/// <summary>
	/// The Everyplay button is hidden at start and shown after 2 s. Escape on the main menu makes
	/// host.run return false and sets Engine.quitRequested.
	/// </summary>
	[Fact]
	public void everyplayShowsOnTheMenuAndEscapeOnTheMenuQuits()
	{
		using (TestHost t = new TestHost())
		{
			GameObject everyplay = t.engine.guiController.mainMenuEveryplay;
			Assert.False(everyplay.activeSelf);
			t.run("wait 2");
			Assert.True(everyplay.activeSelf);
			Assert.Contains("Everyplay: community", t.run("click GameEngine openEveryplay"));
			Assert.False(t.host.run("press Escape"));
			Assert.True(Engine.quitRequested);
		}
	}

	/// <summary>
	/// Products of 100, 0 and 300 fill only two labels: the 0-valued one is skipped and the rest
	/// move up, leaving the third label empty. The wait lets the menu read the list set just before
	/// it.
	/// </summary>
	[Fact]
	public void theInAppPricesLeaveTheRemoveAdsProductOut()
	{
		using (TestHost t = new TestHost())
		{
			manager.products = "100 0 300".Split(' ').Select(v => new ProductToBuy { id = "p" + v, value = int.Parse(v), label = v + " COINS" }).ToList();
			t.run("wait 0.6");
			GUIController g = t.engine.guiController;
			Assert.Equal("100 COINS $100|300 COINS $300|", string.Join("|", g.inAppsProduct1Label.Text, g.inAppsProduct2Label.Text, g.inAppsProduct3Label.Text));
		}
	}

	/// <summary>
	/// adsCounter is static and counts deaths. From 6 the death makes 7 and shows none; from 7 it
	/// makes 8 and shows one interstitial. Each handlePlayerDied raises the counter by exactly one.
	/// </summary>
	[Theory]
	[InlineData(6, 0)]
	[InlineData(7, 1)]
	public void everyFourthDeathShowsAnInterstitial(int deathsBefore, int shown)
	{
		using (TestHost t = atLevel(0))
		{
			GameEngine.adsCounter = deathsBefore;
			Assert.Equal(shown, count(t.during(() => t.engine.handlePlayerDied(t.engine.currentChopper)), interstitial));
			Assert.Equal(deathsBefore + 1, GameEngine.adsCounter);
		}
	}

	/// <summary>
	/// Indexes are zero-based. Index 2 is level 3 and shows an interstitial when finished; indexes
	/// 1 and 3 show none.
	/// </summary>
	[Theory]
	[InlineData(1, 0)]
	[InlineData(2, 1)]
	[InlineData(3, 0)]
	public void winningLevel3AndEveryOddLevelAfterShowsAnInterstitial(int index, int shown)
	{
		using (TestHost t = atLevel(index))
		{
			Assert.Equal(shown, count(t.during(() => t.engine.handleGameFinished()), interstitial));
		}
	}

	/// <summary>
	/// Finishing index 9, 19, 39 or 51 reports the achievement for 10, 20, 40 or 52 levels, and
	/// index 8 reports none. With every level given 3 stars first, finishing index 2 reports the
	/// all-three-stars achievement. Each row reports at most one progress line.
	/// </summary>
	[Theory]
	[InlineData(8, false, null)]
	[InlineData(9, false, "ach_levels10")]
	[InlineData(19, false, "ach_levels20")]
	[InlineData(39, false, "ach_levels40")]
	[InlineData(51, false, "ach_levels52")]
	[InlineData(2, true, "ach_all_3_stars")]
	public void aNewRecordReportsTheLevelAchievements(int index, bool allThreeStars, string achievement)
	{
		using (TestHost t = atLevel(index))
		{
			for (int i = 0; allThreeStars && i < manager.levels.Length; i++)
			{
				manager.setCurrentLevel(i, LevelType.NORMAL);
				manager.setCurrentLevelCompleted(3);
			}
			// The loop leaves the last level current, so the row's level is picked again before
			// finishing.
			manager.setCurrentLevel(index, LevelType.NORMAL);
			string reported = t.during(() => t.engine.handleGameFinished());
			Assert.Equal(achievement == null ? 0 : 1, count(reported, "ReportProgress"));
			if (achievement != null) Assert.Contains("ReportProgress " + achievement + " 100", reported);
		}
	}
}
