/*
 * Drives endless mode through TestHost command scripts and reads private engine and level fields
 * with Host.get. The tests check scoring, death, the reward, replay, and the best result and money
 * kept afterwards. start enters a run from the main menu. climb moves the camera to a chosen
 * distance under the highest mountain and makes one handleLevel call, so the spawn rules can be
 * probed at exact gaps. The theories that need no scene build bare components after Engine.reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The endless run through the host's scene, then its rules.</summary>
public class EndlessTests
{
	static EndlessChopperLevel start(TestHost t)
	{
		// playEndless is clicked as a menu button would be, and the one-second wait lets the level
		// be built before currentLevel is read. The cast throws if the engine started some other
		// level type.
		t.run("click GameEngine playEndless", "wait 1");
		return (EndlessChopperLevel)Host.get(t.engine, "currentLevel");
	}

	static List<DynamicMountain> mountains(ChopperLevel level)
	{
		// Callers keep this list and read it again after climb. They rely on it being the level's
		// own list, so mountains added by handleLevel show up in it.
		return (List<DynamicMountain>)Host.get(level, "dynamicMountains");
	}

	/// <summary>Puts the camera gap below the top mountain and runs one level step.</summary>
	static void climb(TestHost t, EndlessChopperLevel level, float gap)
	{
		List<DynamicMountain> m = mountains(level);
		// Only y is set; x stays 0 and z -10. With a gap of 5.9, the top mountain sits 5.9 above
		// the camera.
		t.engine.cameraMoving.transform.position = new Vector3(0, m[m.Count - 1].transform.position.y - gap, -10);
		// handleLevel is called directly, outside the host's frame loop, so only this one step's
		// spawn decision is observed.
		level.handleLevel();
	}

	/// <summary>
	/// Holding right for 0.8 s scores one point and lifts the camera and water. Releasing ends in
	/// death without sinking, and the lost panel shows the reward. Space replays in the same level
	/// object. The second run scores nothing and ends sinking. The best of 1 and the dollar earned
	/// are still there on the map screen and after a restart.
	/// </summary>
	[Fact]
	public void aRunScoresEndsAndPaysItsRewardThenPlaysAgain()
	{
		using (TestHost t = new TestHost())
		{
			EndlessChopperLevel level = start(t);
			Assert.Contains("levelTitleLabel \"ENDLESS\", levelTitleStarsLabel \"STARS 0/3\"", t.run("screen"));
			// The water height is kept so the rise after the first point can be checked as more
			// than 0.1.
			float water = level.water.transform.position.y;
			Assert.Equal(0f, t.engine.cameraMoving.transform.position.y);

			t.run("press RightArrow", "wait 0.8");
			Assert.Equal(1, level.getCurrentPoints());
			Assert.True(t.engine.cameraMoving.transform.position.y > 0.1f);
			Assert.True(level.water.transform.position.y > water + 0.1f);
			string end = t.run("release RightArrow", "wait 0.5");
			Assert.True(t.engine.currentChopper.Dead());
			Assert.False((bool)Host.get(t.engine.currentChopper, "sinking"));
			end += t.run("wait 1", "screen");
			Assert.Equal(GameState.LOST, t.state);
			Assert.Contains("ReportScore board_endless 1", end);
			// The money label still reads $0 while +$1 is earned. The second run's panel shows $1,
			// so by then the payout is in the total.
			Assert.Contains("endlessResultPointsLabel \"POINTS 1\", endlessResultBestLabel \"BEST 1\", endlessResultMoneyLabel \"$0\", endlessResultEarnedLabel \"+$1\"", end);

			t.run("press Space", "release Space", "wait 1");
			Assert.Equal(GameState.WAITING_FOR_START, t.state);
			// Replay keeps the level, so exactly one EndlessChopperLevel exists after the run
			// restarts.
			Assert.Single(UnityEngine.Object.FindObjectsOfType<EndlessChopperLevel>());
			t.run("press LeftArrow", "wait 1", "release LeftArrow", "wait 3");
			Assert.True((bool)Host.get(t.engine.currentChopper, "sinking"));
			string again = t.run("wait 1", "screen");
			Assert.Contains("\"POINTS 0\", endlessResultBestLabel \"BEST 1\", endlessResultMoneyLabel \"$1\", endlessResultEarnedLabel \"+$0\"", again);

			string map = t.run("press Escape", "release Escape", "wait 1", "click GameEngine handleMainMenuTap", "wait 1", "screen");
			Assert.Contains("levelsBestLabel \"BEST 1\"", map);
			// restart reloads the game, so the two asserts after it read values kept across
			// sessions.
			t.restart();
			Assert.Equal(1, GameManager.getGameManager().getBestResult());
			Assert.Equal(1, GameManager.getGameManager().getCurrentMoney());
		}
	}

	/// <summary>
	/// Below ten points only the points count, so 9 pays 9. At 10 points the pay is 10 plus one ten
	/// to the power 1.5 times 10, that is 10 + 10 = 20.
	/// </summary>
	[Theory]
	[InlineData(9, 9)]
	[InlineData(10, 20)]
	public void theRewardIsThePointsPlusTheirTensToThePowerOneAndAHalfTimesTen(int points, int money)
	{
		// Engine.reset empties the world first. A bare component computes the reward without any
		// host or scene.
		Engine.reset();
		Assert.Equal(money, new GameObject("endless").AddComponent<EndlessChopperLevel>().getMoneyForStars(points));
	}

	/// <summary>
	/// After n points, the chopper's fly speed and the camera and water target speeds must match
	/// the row to 4 decimal places, and camera and water always share one value. Point 1 gives 1
	/// and 0.5, point 2 gives 1.05 and 0.56, and the later rows check stages further out.
	/// </summary>
	[Theory]
	[InlineData(1, 1f, 0.5f)]
	[InlineData(2, 1.05f, 0.56f)]
	[InlineData(7, 1.31457f, 0.87457f)]
	[InlineData(20, 1.57183f, 1.20683f)]
	public void eachPointSetsTheChopperCameraAndWaterSpeedsOfItsStage(int points, float chopper, float camera)
	{
		using (TestHost t = new TestHost())
		{
			EndlessChopperLevel level = start(t);
			for (int i = 0; i < points; i++)
			{
				// Points are added one at a time with the current chopper, so every stage on the
				// way is passed in order.
				level.changePoints(t.engine.currentChopper, 1);
			}
			Assert.Equal(chopper, t.engine.currentChopper.getCurrentFlySpeed(), 4);
			Assert.Equal(camera, t.engine.cameraMoving.currentDestSpeed, 4);
			Assert.Equal(camera, level.water.currentDestSpeed, 4);
		}
	}

	/// <summary>
	/// A gap of 6.05 leaves the starting 4 mountains, while 5.95 makes a fifth. The new one must be
	/// on the opposite side in x, shown by the two x values having a negative product. Its bottom
	/// must lie between minYMargin and maxYMargin above the top mountain's victim spawn point.
	/// </summary>
	[Theory]
	[InlineData(6.05f, false)]
	[InlineData(5.95f, true)]
	public void aMountainSpawnsOnTheOtherSideOnceTheTopOneIsLessThanSixAboveTheCamera(float gap, bool spawns)
	{
		using (TestHost t = new TestHost())
		{
			EndlessChopperLevel level = start(t);
			List<DynamicMountain> m = mountains(level);
			// Index 3 is the highest of the 4 mountains a new run starts with.
			DynamicMountain top = m[3];
			climb(t, level, gap);
			Assert.Equal(spawns ? 5 : 4, m.Count);
			if (spawns)
			{
				Assert.True(m[4].transform.position.x * top.transform.position.x < 0);
				// Its bottom is 0.25 under it.
				Assert.InRange(m[4].transform.position.y - 0.25f - top.victimSpawnPoint.position.y, level.minYMargin, level.maxYMargin);
			}
		}
	}

	/// <summary>
	/// With rocketMountainsNumber 6, only mountain 6 among 0, 5, 6 and 10 is a rocket mountain.
	/// With emitEveryPoints 5 and minPoints 5, mountain 5 gets no planes but 10 does, so the count
	/// has to pass the minimum as well as land on the step. The first and third arguments stay 0 in
	/// every row.
	/// </summary>
	[Theory]
	[InlineData(0, false, false)]
	[InlineData(5, false, false)]
	[InlineData(6, true, false)]
	[InlineData(10, false, true)]
	public void theRocketIsDueOnEveryNthMountainAndThePlanesOnEveryNthPastTheMinimum(int mountainsMade, bool rocket, bool planes)
	{
		Engine.reset();
		RocketSpawner r = new GameObject("rocket").AddComponent<RocketSpawner>();
		r.spawner = r.gameObject.AddComponent<DynamicSpawner>();
		r.rocketMountainsNumber = 6;
		PlaneSpecialEmiter p = new GameObject("planes").AddComponent<PlaneSpecialEmiter>();
		p.emitEveryPoints = 5;
		p.minPoints = 5;
		Assert.Equal(rocket, r.shouldUseObstacleEmitter(0, mountainsMade, 0f));
		Assert.Equal(planes, p.shouldUseObstacleEmitter(0, mountainsMade, 0f));
	}

	/// <summary>
	/// Climbs at a gap of 5.9 until 9 mountains exist. Mountain 6 is off the border, 7 and 8 sit at
	/// -3.5 and 3.5, and no rocket flies yet. The next mountain is off the border again, and the
	/// rocket spawner then has one moving object. One more climb makes index 10 a
	/// DynamicPlaneSpawner at x 0 with no victims and one plane moving in its single active
	/// spawner.
	/// </summary>
	[Fact]
	public void theRocketSendsTheNextMountainsToTheBordersThenFliesAndThePlanesComeInAsAMountain()
	{
		// The host's rocket is prepared on mountain 6 with 4 to count down; the planes come on mountain 10.
		using (TestHost t = new TestHost())
		{
			EndlessChopperLevel level = start(t);
			// The rocket spawner is taken as the first specials emitter of the host's endless
			// level; the cast throws if that order changes.
			RocketSpawner rocket = (RocketSpawner)level.specialsEmitters[0];
			List<DynamicMountain> m = mountains(level);
			while (m.Count < 9)
			{
				climb(t, level, 5.9f);
			}
			Assert.NotEqual(3.5f, Math.Abs(m[6].transform.position.x));
			Assert.Equal(-3.5f, m[7].transform.position.x);
			Assert.Equal(3.5f, m[8].transform.position.x);
			Assert.Equal(0, rocket.spawner.getMovingObjectsNumber());
			climb(t, level, 5.9f);
			Assert.NotEqual(3.5f, Math.Abs(m[9].transform.position.x));
			Assert.Equal(1, rocket.spawner.getMovingObjectsNumber());

			climb(t, level, 5.9f);
			DynamicPlaneSpawner planes = Assert.IsType<DynamicPlaneSpawner>(m[10]);
			Assert.Equal(0f, planes.transform.position.x);
			Assert.Equal(0, planes.getVictimsNumber());
			Assert.Equal(1, planes.planesSpawners.Single(s => s.gameObject.activeSelf).getMovingObjectsNumber());
		}
	}
}
