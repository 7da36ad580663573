/*
 * Spawns pooled moving objects at startPosition, heading towards destPosition on a timer, and
 * moves them every frame. init sets the difficulty and timings, and may spawn one item straight
 * away. After that, handleSpawner spawns the first item once initialTimeout plus a random extra
 * has passed, and later items after spawnTimeout plus a random extra, then moves every tracked
 * object. Objects leave the list through remove, and clear removes them all and halts handling
 * until init runs again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DynamicSpawner : MonoBehaviour
{
	
	public Transform startPosition;
	public Transform destPosition;
	public float initialTimeout;
	
	protected float lastSpawnTime;
	public GameObject[] movingObjectPrefabs;
	protected List<MovingObject> objects;
	public float spawnTimeout = 3f;
	public Direction itemsDir;
	public bool randomizeX;
	protected bool firstSpawnDone;
	protected float currentRandomDiff;
	protected float minTimeout = 2f;
	protected float diffFactor = 1f;
	protected Transform itemsParent;
	public bool hasInitialItem;
	protected bool currentContinueSpawning;
	public bool endless = true;
	public bool continueSpawning = true;
	public float maxRandomDiff = 2f;
	public float startAdditionalTimeout;
	protected bool cleared;
	public bool loging;
	public bool endlessClouds;
	
	public void init ( float difficultyModifier )
	{
		cleared = false;
		
		currentContinueSpawning = continueSpawning;
		
		this.diffFactor = difficultyModifier;
		
		// The division works on the stored value, so repeated init calls keep shrinking it, down
		// to no less than minTimeout. For example, 3 with factor 1.5 gives 2, and factor 3 gives
		// 1, which is raised back to 2.
		spawnTimeout /= diffFactor;
		
		if ( spawnTimeout < minTimeout )
		{
			spawnTimeout = minTimeout;
		}
		
		if ( objects == null )
		{
			objects = new List<MovingObject>();
		}
		
		// Setting the reference time ahead by startAdditionalTimeout delays the first timed spawn
		// by that amount.
		lastSpawnTime = Time.time + startAdditionalTimeout;
		
		currentRandomDiff = getNextRandomDiff();
		
		firstSpawnDone = false;
		
		// With an initial item the first-spawn wait is skipped, so the next spawn waits
		// spawnTimeout.
		if ( hasInitialItem )
		{
			spawnNewItem();
			firstSpawnDone = true;
		}
	}
	
	public void setItemsParent ( Transform par )
	{
		itemsParent = par;
		for ( int i = 0; i < objects.Count; i++ )
		{
			objects[i].transform.parent = par;
		}
	}
	
	public void clear ()
	{
		
		firstSpawnDone = false;
		currentContinueSpawning = continueSpawning;
		
		itemsParent = null;
		
		// Each MovingObject.remove calls back into remove below, which shrinks the list until it
		// is empty.
		while ( objects.Count > 0 )
		{
			objects[0].remove();
		}
		
		cleared = true;
	}
	
	public int getMovingObjectsNumber ()
	{
		int movingObjs = 0;
		
		for ( int i = 0; i <  objects.Count; i++ )
		{
			if ( objects[i].isMoving() )
			{
				movingObjs++;
			}
		}
		
		return movingObjs;
	}
	
	public void remove ( MovingObject obj )
	{
		objects.Remove(obj);
	}
	
	public void spawnNewItem ()
	{
		int rand = UnityEngine.Random.Range(0, movingObjectPrefabs.Length);
		
		GameObject go = PoolManager.Spawn(movingObjectPrefabs[rand]);
		
		go.transform.parent = itemsParent;
		
		MovingObject obj = go.GetComponent<MovingObject>();
		
		Vector3 pos = startPosition.position;
		
		// Only the first spawn is scattered along the route. With endlessClouds the range starts a
		// quarter of the way along, so for start x 0 and dest x 8, pos moves to 2 and then to a
		// random point between 2 and 8.
		if ( randomizeX && !firstSpawnDone)
		{
			if ( endlessClouds )
			{
				pos += (destPosition.position - pos)/4f;
				
				pos += UnityEngine.Random.value*(destPosition.position - pos);
			}
			else
			{
				pos +=  UnityEngine.Random.value*(destPosition.position - pos);
			}
		}
		
		// With endlessClouds the spawn-margin offset is not applied, so the item starts exactly at
		// pos.
		obj.placeItem(pos, itemsDir, destPosition, this, !endlessClouds);
		obj.transform.parent = itemsParent;
		obj.setMoving(true);
		// An initialSpeed of 1.5 at factor 2 gives 3 units per second.
		obj.setCurrentSpeed(diffFactor*obj.initialSpeed);
		
		objects.Add(obj);
	}
	
	protected void handleMovingObjects ()
	{
		for ( int i = 0; i < objects.Count; i++ )
		{
			objects[i].handleMove();
		}
	}
	
	protected float getNextRandomDiff ()
	{
		return UnityEngine.Random.value*maxRandomDiff;
	}
	
	public void handleSpawner ()
	{
		
		if ( !cleared )
		{
		
			if ( !firstSpawnDone )
			{
				// Once an item is spawned, the flag becomes endless, so a non-endless spawner
				// produces one timed item and then stops until init or clear restores
				// continueSpawning.
				if ( (Time.time - lastSpawnTime) > (initialTimeout + currentRandomDiff) && currentContinueSpawning )
				{
					firstSpawnDone = true;
					lastSpawnTime = Time.time;
					spawnNewItem();
				
					currentContinueSpawning = endless;
				
					currentRandomDiff = getNextRandomDiff();
				}
			}
			else
			{
				if ( (Time.time - lastSpawnTime) > (spawnTimeout + currentRandomDiff ) && currentContinueSpawning)
				{
					lastSpawnTime = Time.time;
					spawnNewItem();
				
					currentContinueSpawning = endless;
				
					currentRandomDiff = getNextRandomDiff();
				}
			}
		
			handleMovingObjects();
		}
	}
	
}
