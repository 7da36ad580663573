/*
 * Checks GameManager's saved progress rules on a bare manager with three level objects and two
 * chopper prefabs priced 0 and 50. xUnit makes a new instance for every test, so the constructor
 * rebuilds the manager each time and no test sees another's stars, times or money. unlocked asks
 * only about normal levels and drops the stars output.
 */
using UnityEngine;
using Xunit;

/// <summary>The progress rules the chapter jobs rest on.</summary>
public class GameManagerTests
{
	GameManager manager;

	public GameManagerTests()
	{
		Engine.reset();
		Engine.beginScene();
		manager = new GameObject("GameManager").AddComponent<GameManager>();
		manager.levels = new GameObject[] { new GameObject("L1"), new GameObject("L2"), new GameObject("L3") };
		manager.choppers = new GameObject[] { chopper(0), chopper(50) };
		Engine.endScene();
	}

	GameObject chopper(int price)
	{
		GameObject prefab = new GameObject("Chopper" + price);
		prefab.AddComponent<Chopper>().price = price;
		// Each chopper is registered as a prefab, so the manager's array holds prefabs rather than
		// scene objects.
		Engine.makePrefab(prefab);
		return prefab;
	}

	bool unlocked(int index)
	{
		int stars;
		return manager.isLevelUnlocked(index, LevelType.NORMAL, out stars);
	}

	[Fact]
	public void aLevelUnlocksOnceThePreviousOneIsCompleted()
	{
		Assert.True(unlocked(0));
		Assert.False(unlocked(1));
		manager.setCurrentLevel(0, LevelType.NORMAL);
		// The first record on level 0, with 2 stars, returns true and unlocks only level 1; level
		// 2 stays locked.
		Assert.True(manager.setCurrentLevelCompleted(2));
		Assert.True(unlocked(1));
		Assert.False(unlocked(2));
	}

	[Fact]
	public void aSkippedLevelStoresNoStarsAndUnlocksTheNext()
	{
		manager.setCurrentLevel(1, LevelType.NORMAL);
		// -1 marks a level never completed. Finishing it with 0 stars stores 0 and still counts as
		// completed, so level 2 opens.
		Assert.Equal(-1, manager.getStarsForLevel(1));
		Assert.True(manager.setCurrentLevelCompleted(0));
		Assert.Equal(0, manager.getStarsForLevel(1));
		Assert.True(unlocked(2));
	}

	[Fact]
	public void onlyAHigherStarCountReplacesTheKeptOne()
	{
		manager.setCurrentLevel(0, LevelType.NORMAL);
		manager.setCurrentLevelCompleted(2);
		// A later 1 star returns false and the 2 stay; 3 stars beats them, returns true and is
		// kept.
		Assert.False(manager.setCurrentLevelCompleted(1));
		Assert.Equal(2, manager.getStarsForLevel(0));
		Assert.True(manager.setCurrentLevelCompleted(3));
		Assert.Equal(3, manager.getStarsForLevel(0));
	}

	[Fact]
	public void aBestTimeIsKeptOnlyWhenFaster()
	{
		// -1 means the key has no time yet. 15 after 12 is slower and ignored, while 9.5 is faster
		// and kept.
		Assert.Equal(-1f, manager.getBestTimeForKey("k"));
		manager.setBestTimeForKey("k", 12f);
		manager.setBestTimeForKey("k", 15f);
		Assert.Equal(12f, manager.getBestTimeForKey("k"));
		manager.setBestTimeForKey("k", 9.5f);
		Assert.Equal(9.5f, manager.getBestTimeForKey("k"));
	}

	[Fact]
	public void aChopperIsBoughtOnlyWithEnoughMoneyAndOnlyOnce()
	{
		// 40 is below the price of 50, so the purchase neither unlocks nor charges. At 110 the
		// purchase leaves 60, and buying again costs nothing. Together with chopper 0, priced 0,
		// the manager then owns both.
		manager.increaseMoney(40);
		Assert.False(manager.canBuyChopper(1));
		manager.handleBuyChopper(1);
		Assert.False(manager.isChopperUnlocked(1));
		Assert.Equal(40, manager.getCurrentMoney());
		manager.increaseMoney(70);
		manager.handleBuyChopper(1);
		Assert.True(manager.isChopperUnlocked(1));
		Assert.Equal(60, manager.getCurrentMoney());
		manager.handleBuyChopper(1);
		Assert.Equal(60, manager.getCurrentMoney());
		Assert.True(manager.ownsAllChoppers());
	}
}
