/*
 * Endless level for two players flying between two landings. The side set in setPlayerOnLeft picks
 * the start and destination landings, places the opponent at the destination spawn point and sets
 * the orientation. Mountains spawn until the victim target has been generated, both choppers
 * survive hits, and reaching the destination points finishes the level. It also records which
 * mountain the local chopper last collected from.
 */
using System;
using UnityEngine;

public class TwoPlayerEndlessLevel : EndlessChopperLevel
{
	protected Chopper opponentChopper;
	protected bool playerOnLeft;
	/// <summary>
	/// Stays -1 until the local chopper collects from a mountain that is still in dynamicMountains.
	/// </summary>
	protected int prevCollectedMountainIndex = -1;
	
	public void setPlayerOnLeft ( bool flag, Chopper chop, GameEngine engine )
	{
		// Landings are picked from playerOnLeft, so the flag is set first.
		playerOnLeft = flag;
		this.initLandings();
		
		this.gameEngine = engine;
		this.leftOriented = !playerOnLeft;
		this.opponentChopper = chop;
		
		opponentChopper.init(this);
		opponentChopper.setPosition(this.destLanding.chopperSpawnPoint.position);
		
		if ( !leftOriented )
		{
			// When the player is on the left, the opponent is turned to face LEFT.
			opponentChopper.setModelScale(Direction.LEFT, false);
		}
	}
	
	public override void notifyCollectedFromMountain (Chopper chop, DynamicMountain mount)
	{
		if ( chop == currentChopper )
		{
			// Only the local chopper counts; a mountain that is no longer listed leaves the
			// previous index in place.
			int indexOfPrevCollected = dynamicMountains.IndexOf(mount);
			if ( indexOfPrevCollected != -1 )
			{
				prevCollectedMountainIndex = indexOfPrevCollected;
			}
		}
	}
	
	public int getPrevMountainCollectedIndex ()
	{
		return prevCollectedMountainIndex;
	}
	
	protected override void spawnInitialMountains ()
	{
		// The loop ends only once victimGenerated reaches victimsToCollect, with no
		// camera-distance check.
		while ( victimGenerated < victimsToCollect )
		{
			spawnNewMountain();
		}
	}
	
	protected override bool shouldSpawnNewMountain ()
	{
		if ( dynamicMountains.Count > 0 )
		{
			Vector3 lastMountainPosition = dynamicMountains[dynamicMountains.Count-1].transform.position;
		
			// A mountain is due when the newest one is less than yDiffToSpawn above the camera and
			// victims are still short of the target; with no mountains, none is spawned here.
			if ( lastMountainPosition.y - gameEngine.cameraMoving.transform.position.y  < yDiffToSpawn
					&& victimGenerated < victimsToCollect)
			{
				return true;
			}
		}
		
		return false;
	}
	
	protected override void setChopperSpeed ( float helicopterSpeed )
	{
		base.setChopperSpeed (helicopterSpeed);
		
		// The opponent flies at the same speed.
		opponentChopper.setCurrentFlySpeed(helicopterSpeed);
	}
	
	protected override void handleDestPointsAchieved ()
	{
		handleFinishedLevel();
	}
	
	protected override bool shouldPlaceOnCenter ()
	{
		// Placement is centred only while no obstacle has been generated yet.
		if ( obstaclesGenerated == 0 )
		{
			return true;
		}
		
		return false;
	}
	
	public override void init (GameEngine main, Chopper chop)
	{
		// A start index of 0 or 1 is chosen before base.init runs.
		currentMountainSpawnerIndex = UnityEngine.Random.Range(0, 2);
		base.init (main, chop);
		
		chop.setNotDieFromHit(true);
		opponentChopper.setNotDieFromHit(true);
		
		opponentChopper.setPosition(this.destLanding.chopperSpawnPoint.position);
	}
	
	protected override void showInitialHiglight ()
	{
		gameEngine.showHiglightForTime(currentChopper.transform.position + 2*higlightDelta, currentChopper.transform, 1f);
		
		// The chopper is highlighted at once, then two scheduled highlights follow at the first
		// mountain's first victim location: the first tied to that transform, the second to none.
		StartCoroutine(gameEngine.scheduledHiglightForTime(dynamicMountains[0].victimLocations[0].position + 
															2*higlightDelta, dynamicMountains[0].victimLocations[0], 1.5f
															, true));
															
		StartCoroutine(gameEngine.scheduledHiglightForTime(dynamicMountains[0].victimLocations[0].position + 
															2*higlightDelta, null, 3.5f, false));
	}
	
	protected override void initLandings ()
	{
		// A left player starts at landings[0] and flies to landings[1]; a right player does the
		// reverse.
		this.initialLanding = this.landings[playerOnLeft ? 0 : 1];
		this.destLanding = this.landings[playerOnLeft ? 1 : 0]; 
	}
}
