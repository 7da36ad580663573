/*
 * Runs the chapter levels through a TestHost that takes text commands such as press, release,
 * wait, click, level and screen, then checks game state, chopper motion and GUI labels. Some
 * commands return output text, which tests search for logged messages. Three helpers build the
 * setup: fly expands compact flight specs into key steps, at records earlier levels as completed
 * and buys a chopper before entering a level, and part finds a live transform by name. The later
 * theories check single rules directly, reaching private members by reflection: star bands, money,
 * time format and the input handlers.
 */
using System;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The chapter levels through the host's scene, then their rules.</summary>
public class ChapterTests
{
	/// <summary>
	/// Level three flights: the test flies the first three one by one, checking the kite between
	/// them, and the fourth ends in a win on the top mountain's landing.
	/// </summary>
	static readonly string[] win3 = { "Right 2 0", "Left 1.8 0.7", "Right 1.8 0.5", "Left 1.8 2" };

	/// <summary>Each "KEY HOLD FALL": press that arrow, hold, release, wait.</summary>
	static string[] fly(string flights)
	{
		// Example: "Right 1.6 0.3" gives press RightArrow, wait 1.6, release RightArrow, wait 0.3.
		// Comma-separated specs chain, Trim drops the space after each comma, and a spec with
		// fewer than three words throws.
		return flights.Split(',').SelectMany(f => {
			string[] a = f.Trim().Split(' ');
			return new[] { "press " + a[0] + "Arrow", "wait " + a[1], "release " + a[0] + "Arrow", "wait " + a[2] };
		}).ToArray();
	}

	/// <summary>A game at `level`'s start, the levels before completed, flying `chopper`.</summary>
	static TestHost at(int level, int chopper = 0, string wait = "wait 1")
	{
		TestHost t = new TestHost();
		GameManager m = GameManager.getGameManager();
		// Zero-based indices 0 to level-2 get three stars, so at(2, …) completes only the first
		// level and at(1, …) completes none.
		for (int i = 0; i < level - 1; i++) { m.setCurrentLevel(i, LevelType.NORMAL); m.setCurrentLevelCompleted(3); }
		// Credits exactly that chopper's price so that handleBuyChopper has the money.
		m.increaseMoney(Scene.prices[chopper]);
		m.handleBuyChopper(chopper);
		m.setCurrentChopperIndex(chopper);
		t.restart();
		// The last wait defaults to one second; a caller passes a shorter one to look at the level
		// before a delayed element appears.
		t.run("click GameEngine handleMainMenuTap", "wait 1", "level " + level, wait);
		return t;
	}

	/// <summary>
	/// Relies on FindObjectsOfType, so only live objects in the active scene match; First throws
	/// when no transform has that name.
	/// </summary>
	static Transform part(string name) { return Object.FindObjectsOfType<Transform>().First(t => t.name == name); }

	[Fact]
	public void levelOneIsWonByRescuingEveryVictimAndLanding()
	{
		using (TestHost t = new TestHost()) {
			GUIController gui = t.engine.guiController;
			t.run(TestHost.toLevel1);
			Assert.True(gui.levelTitleLabel.Text == "EASY TAKE OFF" && gui.levelTitlePanel.gameObject.activeSelf && gui.isTutorialShown());
			Chopper c = t.engine.currentChopper;
			Vector3 p = c.transform.position;
			t.run("press RightArrow", "wait 0.6");
			Vector3 q = c.transform.position;
			Assert.True(t.state == GameState.PLAYING && !gui.isTutorialShown() && c.getCurrentState() == ChopperState.FLY_RIGHT);
			// Over 0.6 s of holding right, the chopper climbs more than 0.6 and its x gain equals
			// its y gain, so it flies at 45 degrees.
			Assert.True(q.y - p.y > 0.6f && Math.Abs(q.x - p.x - (q.y - p.y)) < 0.001f);
			t.run("release RightArrow", "wait 0.5");
			Vector3 r = c.transform.position;
			// After release it keeps drifting right and drops as much as it moves sideways.
			Assert.True(r.x - q.x > 0.5f && Math.Abs(r.x - q.x - (q.y - r.y)) < 0.001f);
			t.run("wait 0.6");
			Assert.Equal("1/3", gui.resultsPointsLabel.Text);
			t.run(fly("Right 1.6 0.3"));
			Assert.Equal("2/3", gui.resultsPointsLabel.Text);
			t.run("press RightArrow", "wait 1.2", "release RightArrow", "wait 0.5");
			Assert.Equal("3/3", gui.resultsPointsLabel.Text);
			Assert.Equal("collectedAllClip", t.engine.audio.clip.name);
			Assert.True(gui.highlightPanel.gameObject.activeSelf && gui.highlightPanel.transform.parent.GetComponent<Landing>().isActive());
			t.run("wait 2.5");
			Assert.Equal(GameState.WIN, t.state);
			// Labels in order: time, best time, stars, money before, money earned, menu total.
			Assert.Equal("TIME 6:63 BEST 6:63 STARS 3/3 $0 +$46 $46", string.Join(" ", new[] { gui.levelFinishedTimeLabel, gui.levelFinishedBestLabel,
				gui.levelFinishedStarsLabel, gui.levelFinishedMoneyLabel, gui.levelFinishedEarnedLabel, gui.mainMenuMoneyLabel }.Select(l => l.Text)));
			// The output of "screen" lists the level map: level 1 with three stars, levels 2 and 3
			// open, then a locked entry.
			string map = t.run("press Space", "release Space", "wait 3", "screen");
			Assert.Contains("level \"1\", star, star, star, level \"2\", level \"3\", locked", map);
			Vector3[] buttons = t.engine.levelsSelectHandler.GetComponentsInChildren<SelectLevelButton>().Select(b => b.transform.position).ToArray();
			Vector3 mapChopper = ((GameObject)Host.get(t.engine, "menuChopper")).transform.position;
			// The map chopper has moved on towards the second level's button.
			Assert.True(Vector3.Distance(mapChopper, buttons[1]) < Vector3.Distance(mapChopper, buttons[0]));
		}
	}

	[Fact]
	public void aCrashShowsTheLostPanelAndSpaceReplaysAFreshLevel()
	{
		using (TestHost t = new TestHost()) {
			// Holding right for 2.3 s in level one ends in a crash.
			t.run(TestHost.toLevel1.Concat(fly("Right 2.3 1")).ToArray());
			GUIController gui = t.engine.guiController;
			Assert.True(t.state == GameState.LOST && gui.lostPanel.gameObject.activeSelf);
			Assert.Equal("EASY TAKE OFF BEST ?", gui.lostTitleLabel.Text + " " + gui.lostBestLabel.Text);
			t.run("press Space", "release Space", "wait 1");
			Assert.Equal(GameState.WAITING_FOR_START, t.state);
			// The replay leaves exactly one level and one chopper, so nothing from the lost
			// attempt survives.
			Assert.Single(Object.FindObjectsOfType<ChopperLevel>());
			Chopper c = Assert.Single(Object.FindObjectsOfType<Chopper>());
			t.run(fly("Right 1 2"));
			// A one-second climb followed by a two-second fall drops the chopper below y = -4.5,
			// where it dies.
			Assert.True(t.state == GameState.LOST && c.Dead() && c.transform.position.y < -4.5f);
			t.run("press Escape", "release Escape", "wait 1");
			Assert.Equal(GameState.MAIN_MENU, t.state);
		}
	}

	[Fact]
	public void anEarlyLandingGoesOnAndTheRisingWaterSinksAVictim()
	{
		using (TestHost t = new TestHost()) {
			// The first flight picks up one victim; the second lands on the pad before the others
			// are saved, and play goes on.
			t.run(TestHost.toLevel1.Concat(fly("Right 1 0.3, Right 2 2.3")).ToArray());
			Chopper c = t.engine.currentChopper;
			Assert.True(t.state == GameState.PLAYING && c.getCurrentState() == ChopperState.LANDED_RIGHT && c.transform.parent.name == "landing");
			Assert.Equal("1/3", t.engine.guiController.resultsPointsLabel.Text);
			Transform victim = part("victim");
			float y = victim.position.y;
			// Two more seconds let the water rise over a waiting victim, which sinks and ends the
			// game as lost.
			Assert.Contains("HAS COLLECTABLE DEAD!", t.run("wait 2"));
			Assert.True(t.state == GameState.LOST && victim.position.y < y);
		}
	}

	[Fact]
	public void aSecondLifeSurvivesAHitAndTheLightShowsNearVictims()
	{
		// Chopper index 2 is the one whose light and second life these asserts check.
		using (TestHost t = at(1, 2)) {
			Chopper c = t.engine.currentChopper;
			GameObject light = c.lightObject.GetComponent<LightPanelObject>().lightPanel.gameObject;
			t.run(fly("Right 0.6 0.7"));
			// The light turns on while the chopper is near a victim and turns off after the
			// pickup.
			Assert.True(light.activeSelf);
			t.run("wait 0.4");
			Assert.True(t.engine.guiController.resultsPointsLabel.Text == "1/3" && !light.activeSelf);
			string hit = t.run(fly("Right 1.6 0, Left 1.6 0.2"));
			// The back-and-forth flight hits an obstacle; the chopper loses one life and is left
			// with one.
			Assert.True(hit.Contains("Handle hit!") && c.lives == 1);
			Assert.NotEmpty(Object.FindObjectsOfType<Expire>());
			// After the hit the chopper can still move, and the next flight kills it.
			Assert.True(c.canMove() && c.transform.position.y < 1.75f);
			t.run(fly("Right 0.5 0.1"));
			Assert.True(c.Dead() && t.state == GameState.LOST);
		}
	}

	[Fact]
	public void pFreezesTheGameAndTheTimerUntilPressedAgain()
	{
		using (TestHost t = new TestHost()) {
			t.run(TestHost.toLevel1.Concat(new[] { "press RightArrow", "wait 0.3", "press P", "release P" }).ToArray());
			Transform c = t.engine.currentChopper.transform;
			Vector3 p = c.position;
			string time = t.engine.guiController.resultsTimeLabel.Text;
			t.run("wait 1");
			// Equals compares the position fields exactly, so any drift during the pause fails the
			// check.
			Assert.True(p.Equals(c.position) && time == t.engine.guiController.resultsTimeLabel.Text);
			t.run("press P", "release P", "wait 0.3");
			Assert.True(c.position.y > p.y + 0.3f && time != t.engine.guiController.resultsTimeLabel.Text);
		}
	}

	[Fact]
	public void arrowsMouseTouchLettersAndGametelFlyTheChopperAndBothArrowsBoost()
	{
		// Chopper index 1 on level one, used for every input scheme below.
		using (TestHost t = at(1, 1)) {
			Chopper c = t.engine.currentChopper;
			// Five schemes, each as a press and release pair: arrow, mouse, letter, Gametel button
			// and touch. For touch, the "#" commands carry no input; the finger is placed and
			// lifted with Engine.setTouch.
			foreach (string[] input in new[] { new[] { "press LeftArrow", "release LeftArrow" }, new[] { "mousedown 1000 300", "mouseup" },
				new[] { "press A", "release A" }, new[] { "gametel 9 down", "gametel 9 up" }, new[] { "# touch", "# end" } }) {
				Vector3 p = c.transform.position;
				// Only LeftArrow and A fly left; a mouse or touch at x = 1000 of 1280 lies right
				// of centre, and Gametel button 9 flies right. The leading space in " A" keeps
				// other commands from matching.
				float dir = input[0].Contains("Left") || input[0].Contains(" A") ? -1 : 1;
				// Also serves as this loop's flag for the touch case, so it is reset on each pass.
				Input.multiTouchEnabled = input[0] == "# touch";
				if (Input.multiTouchEnabled) Engine.setTouch(0, new Vector2(1000, 300), TouchPhase.Began);
				t.run(input[0], "wait 0.3");
				// The model's x scale mirrors the facing: -1 for left, 1 for right.
				Assert.Equal(dir, c.model.localScale.x);
				Assert.True(c.transform.position.y > p.y + 0.2f && (c.transform.position.x - p.x) * dir > 0.2f);
				if (Input.multiTouchEnabled) Engine.setTouch(0, new Vector2(1000, 300), TouchPhase.Ended);
				// A short gap after release, so that the next scheme's press counts as new.
				t.run(input[1], "wait 0.02");
			}
			float y = c.transform.position.y;
			t.run("press RightArrow", "press LeftArrow", "wait 0.2");
			// Holding both arrows gains more than 0.4 in 0.2 s, the boost.
			Assert.True(c.transform.position.y - y > 0.4f);
		}
	}

	[Fact]
	public void theBoostTutorialShowsOnceOnALaterLevelAndClosesOnTheThirdPress()
	{
		// The default chopper does not trigger the boost tutorial on level two.
		using (TestHost t = at(2, 0))
			Assert.False(t.engine.guiController.isBoostTutorialShown());
		// At 0.6 s the tutorial panel shows but its boost image is still hidden; one second later
		// the image appears.
		using (TestHost t = at(2, 1, "wait 0.6")) {
			GUIController gui = t.engine.guiController;
			GameObject boost = gui.boostTutorial.boost.gameObject;
			Assert.True(gui.isBoostTutorialShown() && !boost.activeSelf);
			t.run("wait 1");
			Assert.True(boost.activeSelf);
			// The first two right presses leave the tutorial open and the third closes it.
			foreach (bool shown in new[] { true, true, false }) {
				Assert.True(gui.isBoostTutorialShown());
				t.run("press RightArrow", "release RightArrow");
				Assert.Equal(shown, gui.isBoostTutorialShown());
			}
			t.run("click GameEngine continueGame", "wait 0.5");
			Assert.True(t.state == GameState.WAITING_FOR_START && !gui.isBoostTutorialShown());
		}
	}

	[Fact]
	public void theLevelPartsDoTheirJobs()
	{
		using (TestHost t = new TestHost()) {
			t.run(TestHost.toLevel1);
			RotateRotor blades = part("blades").GetComponent<RotateRotor>();
			Flag flag = part("flag").GetComponent<Flag>();
			Transform water = part("water"), fuel = part("fuel");
			float waterY = water.position.y;
			t.run(fly("Right 0.6 1.1"));
			float z = part("gondola").eulerAngles.z;
			// The gondola's eulerAngles lie in 0..360, so a level gondola reads just above 0 or
			// just below 360.
			Assert.True(blades.speed == -90 && blades.transform.eulerAngles.z != 0 && (z < 0.01f || z > 359.99f) && water.position.y > waterY);
			t.run(fly("Right 1.6 0.3"));
			// The fuel pickup is destroyed, and a destroyed Object compares equal to null.
			Assert.True(fuel == null);
			t.run(fly("Right 1.2 2.2"));
			// At the win the flag has turned red and stands at exactly (1.4, 0.9, 0).
			Assert.True(flag.flags[0].color.Equals(Color.red) && flag.transform.position.Equals(new Vector3(1.4f, 0.9f, 0)) && t.state == GameState.WIN);

			t.run("press Space", "release Space", "wait 2", "level 2", "wait 1.5");
			Transform pad = part("landing"), pumpArm = part("pumpArm"), rod = part("pumpRod"), patrol = part("patrol"), bird = part("bird(Clone)");
			GameObjectSwitcher gate = part("gate").GetComponent<GameObjectSwitcher>();
			ParticleSwitcher vent = part("steamVent").GetComponent<ParticleSwitcher>();
			// Nine readings of moving parts, boxed as object; Distinct compares boxed floats and
			// bools by value.
			Func<object>[] changing = { () => pad.position.x, () => pumpArm.eulerAngles.z, () => rod.position.y, () => bird.position.x, () => patrol.localPosition.y,
				() => part("patrolRotor").localScale.x, () => gate.gameObj.activeSelf, () => vent.particleSystem.isPlaying, () => vent.colliderObject.activeSelf };
			// Eight samples taken 0.5 s apart, covering four seconds.
			object[][] seen = Enumerable.Range(0, 8).Select(i => { t.run("wait 0.5"); return changing.Select(f => f()).ToArray(); }).ToArray();
			for (int j = 0; j < changing.Length; j++)
				Assert.True(seen.Select(x => x[j]).Distinct().Count() > 1, "part " + j);
			// The moving parts keep their other coordinates fixed: the pad stays at z = 0 while
			// its second path point is at z = 2, the rod at x = -6.5 and the bird at y = 4.5.
			Assert.True(pad.position.z == 0 && pad.GetComponent<PathMovingObject>().path[1].position.z == 2 && rod.position.x == -6.5f && bird.position.y == 4.5f);
			Assert.True(Math.Abs(patrol.localPosition.y - 3) <= 0.21f && bird.position.x > -10);
			Transform clouds = part("clouds");
			t.run(fly("Right 1.8 0, Left 1.2 0, Right 0.5 0"));
			float camera = Camera.main.transform.position.y;
			// The clouds follow the camera at half rate plus 6; for example, a camera at y = 2
			// puts the clouds at 7.
			Assert.True(camera > 1 && Math.Abs(camera * 0.5f + 6 - clouds.position.y) < 0.001f);
			t.run("wait 2.5");
			Assert.Equal(GameState.WIN, t.state);

			t.run("press Space", "release Space", "wait 2", "level 3", "wait 1");
			DynamicMountain[] mountains = Object.FindObjectsOfType<DynamicMountain>();
			// Mountain x positions alternate between the sides, in the order FindObjectsOfType
			// returns them.
			Assert.Equal(new[] { 2f, -2, 2, -2 }, mountains.Select(m => m.transform.position.x));
			Assert.Equal(3, mountains.Count(m => m.getVictimsNumber() == 1));
			DynamicLandingMountain top = Assert.Single(mountains.OfType<DynamicLandingMountain>());
			Transform kite = part("kite");
			Vector3[] k = new Vector3[3];
			for (int i = 0; i < 3; i++) {
				k[i] = kite.position;
				// The kite light sits exactly on the kite at each step.
				Assert.Equal(k[i], part("kiteLight").position);
				t.run(fly(win3[i]));
			}
			Vector3 d1 = k[1] - k[0], d2 = k[2] - k[1];
			// The 2D cross product of successive kite moves; for example, moves (1, 0) then (0, 1)
			// give 1, so the kite turned instead of moving in a line.
			Assert.True(Math.Abs(d1.x * d2.y - d1.y * d2.x) > 0.5f);
			Assert.True(Camera.main.transform.position.y > 3);
			t.run(fly(win3[3]));
			// The win is on the landing of the one landing mountain.
			Assert.True(t.state == GameState.WIN && t.engine.currentChopper.transform.parent == top.landing.transform);
		}
	}

	[Fact]
	public void theSkipStaysOffWithoutAVideoAfterSixLosses()
	{
		using (TestHost t = new TestHost()) {
			t.run(TestHost.toLevel1);
			// For six losses in a row the skip button stays hidden, and the loss counter keeps
			// counting.
			for (int i = 1; i <= 6; i++) {
				Assert.Contains("Current losts: " + i, t.run(fly("Right 2.3 1")));
				Assert.True(t.state == GameState.LOST && !t.engine.guiController.lostSkip.activeSelf);
				t.run("press Space", "release Space", "wait 1");
			}
			Assert.Contains("Current losts: 7", t.run(fly("Right 2.3 1")));
		}
	}

	/// <summary>
	/// Seconds on the first level and the stars that time earns.
	/// </summary>
	[Theory]
	[InlineData(25, 1)]
	[InlineData(20, 2)]
	[InlineData(12, 3)]
	public void starsComeFromTheTimeBands(float time, int stars)
	{
		using (TestHost t = new TestHost())
			Assert.Equal(stars, GameManager.getGameManager().levels[0].GetComponent<StarsLevel>().getStarsForTime(time));
	}

	[Theory]
	[InlineData(0, 3, 5, 9)]    // no more stars: 1 + 20% of 40 for 3
	[InlineData(0, 1, 5, 20)]   // more stars: 40 - 20
	[InlineData(0, 3, 20, 15)]  // no more stars, a record: 9 + 6
	[InlineData(1, -1, -1, 47)] // first clear: 40 + 6 for the record, + the level index
	public void finishingPaysByTheMoneyRule(int level, int stars, float best, int earned)
	{
		using (TestHost t = new TestHost()) {
			GameManager m = GameManager.getGameManager();
			m.setCurrentLevel(level, LevelType.NORMAL);
			// -1 leaves the level without earlier stars or a best time, as on a first clear.
			if (stars > 0) m.setCurrentLevelCompleted(stars);
			if (best > 0) m.setBestTimeForKey(m.levels[level].GetComponent<ChopperLevel>().levelKey, best);
			t.run("click GameEngine playNewGame", "wait 0.1");
			// The field's type is ObscuredFloat, so SetValue needs that type; a boxed plain float
			// would be rejected.
			typeof(GameEngine).GetField("timePlay", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(t.engine, (ObscuredFloat)10f);
			// Called directly to finish the level with the forced ten seconds.
			t.engine.handleGameFinished();
			Assert.Equal("+$" + earned, t.engine.guiController.levelFinishedEarnedLabel.Text);
			// Money starts at zero, so the balance equals the amount earned.
			Assert.Equal(earned, m.getCurrentMoney());
		}
	}

	[Theory]
	[InlineData(3.999f, "3:99")]
	[InlineData(5.07f, "5:07")]
	public void timesShowAsSecondsAndTruncatedHundredths(float time, string shown)
	{
		using (TestHost t = new TestHost())
			Assert.Equal(shown, typeof(GameEngine).GetMethod("formatTime", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(t.engine, new object[] { time }));
	}

	/// <summary>
	/// Handler 0 takes arrows; 1 takes mouse x, left or right of 640 on the 1280-wide screen; 2
	/// takes H and K or Gametel buttons 5 and 10.
	/// </summary>
	[Theory]
	[InlineData(0, "LeftArrow", Direction.LEFT)]
	[InlineData(0, "RightArrow", Direction.RIGHT)]
	[InlineData(1, "100", Direction.LEFT)]
	[InlineData(1, "1000", Direction.RIGHT)]
	[InlineData(2, "H", Direction.LEFT)]
	[InlineData(2, "K", Direction.RIGHT)]
	[InlineData(2, "5", Direction.LEFT)]
	[InlineData(2, "10", Direction.RIGHT)]
	public void inputHandlersReportPressHoldAndReleasePerDirection(int handler, string input, Direction dir)
	{
		using (TestHost t = new TestHost()) {
			InputHandler h = t.engine.inputHandlers[handler];
			Direction other = dir == Direction.LEFT ? Direction.RIGHT : Direction.LEFT;
			Action<bool> set = down => {
				if (handler == 1) {
					// The mouse position is set before the button, so the press is read at that x.
					Engine.setMousePosition(new Vector3(float.Parse(input), 300, 0));
					Engine.setMouseButton(0, down);
				}
				else if (char.IsDigit(input[0])) Gametel.SetButton(int.Parse(input), down);
				else Engine.setKey(Enum.Parse<KeyCode>(input), down);
			};
			set(true);
			// Before any frame passes, the press is reported both as new and as held.
			Assert.True(h.directionPressed(dir) && h.directionHold(dir) && h.anythingPressed());
			Assert.False(h.directionPressed(other) || h.directionHold(other) || h.directionReleased(dir));
			t.host.frame();
			// One frame later it is held but no longer new.
			Assert.True(h.directionHold(dir) && !h.directionPressed(dir));
			set(false);
			// The release shows in the same frame as it happens, and hold ends at once.
			Assert.True(h.directionReleased(dir) && !h.directionReleased(other) && !h.directionHold(dir));
			t.host.frame();
			// The release counts for one frame only.
			Assert.False(h.directionReleased(dir));
		}
	}
}
