/*
 * Drives the game from the main menu through the chapter map to the first level's start, using
 * TestHost commands and the text the host prints for "screen". It checks the menu music and the
 * blinking tap prompt, the map's lock layout and chopper position, Escape back to the menu, and
 * that RightArrow on level 1 starts play and lifts the chopper.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game's start through the host's scene.</summary>
public class StartTests
{
	[Fact]
	public void theMenuLeadsThroughTheMapToTheFirstFlight()
	{
		using (TestHost t = new TestHost())
		{
			GameEngine engine = t.engine;
			string menu = t.run("screen");
			Assert.Contains("MAIN_MENU", menu);
			Assert.Contains("menu chopper chopper0(Clone)", menu);
			Assert.Equal("mainMusic", engine.guiController.audio.clip.name);
			Assert.True(engine.guiController.audio.isPlaying);
			// Samples the tap prompt four times, 0.26 s apart, and both asserts below need it seen
			// shown and hidden among those samples.
			bool[] blinks = Enumerable.Range(0, 4).Select(i => { t.run("wait 0.26"); return engine.tapToPlay.activeSelf; }).ToArray();
			Assert.Contains(true, blinks);
			Assert.Contains(false, blinks);

			string map = t.run("click GameEngine handleMainMenuTap", "wait 1", "screen");
			Assert.Equal(GameState.SELECT_CHAPTER, t.state);
			Assert.Contains("level \"1\", level \"2\", locked, level \"3\", locked", map);
			// Of all level buttons, the one closest to the map's chopper must carry id 0.
			Vector3 chopper = ((GameObject)Host.get(engine, "menuChopper")).transform.position;
			SelectLevelButton nearest = engine.levelsSelectHandler.GetComponentsInChildren<SelectLevelButton>()
				.OrderBy(b => Vector3.Distance(b.transform.position, chopper)).First();
			Assert.Equal(0, nearest.buttonId);

			t.run("press Escape", "release Escape", "wait 1");
			Assert.Equal(GameState.MAIN_MENU, t.state);

			t.run(TestHost.toLevel1);
			string level = t.run("screen");
			Assert.Equal(GameState.WAITING_FOR_START, t.state);
			Assert.Contains("levelTitleLabel \"EASY TAKE OFF\"", level);
			float y = engine.currentChopper.transform.position.y;
			t.run("press RightArrow", "wait 0.5");
			Assert.Equal(GameState.PLAYING, t.state);
			// After RightArrow, the chopper must have risen more than 0.3 units within half a
			// second.
			Assert.True(engine.currentChopper.transform.position.y > y + 0.3f);
		}
	}
}
