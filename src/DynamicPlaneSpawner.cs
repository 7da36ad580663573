/*
 * Builds a mountain segment around one randomly chosen spawner from planesSpawners and disables
 * the others. That spawner then receives all parent changes, per-frame handling and clearing. Its
 * difficulty rises with the level's current points.
 */
using System;
using UnityEngine;

public class DynamicPlaneSpawner : DynamicMountain
{
	public DynamicSpawner[] planesSpawners;
	protected DynamicSpawner activeSpawner;
	
	
	public override void init (ChopperLevel l, MountainContainer cont)
	{
		base.init (l, cont);
		// Picks one spawner uniformly.
		int randInt = UnityEngine.Random.Range(0, planesSpawners.Length);
		int currentPoints = l.getCurrentPoints();
		// Each hundred points adds one to the factor, so 250 points give 1 + 2.5 = 3.5.
		float difficultyFactor = 1 + currentPoints/100f;
		
		for ( int i = 0; i < planesSpawners.Length; i++ )
		{
			if ( i == randInt )
			{
				activeSpawner = planesSpawners[i];
				activeSpawner.gameObject.SetActive(true);
			}
			else
			{
				planesSpawners[i].gameObject.SetActive(false);
			}
		}
		
		activeSpawner.init(difficultyFactor);
	}
	
	/// <summary>
	/// Usable only after init, because activeSpawner is assigned there.
	/// </summary>
	public void setItemsParent ( Transform par )
	{
		activeSpawner.setItemsParent(par);
	}
	
	public override void handleMountain ()
	{
		base.handleMountain ();
		activeSpawner.handleSpawner();
	}
	
	public override void clear ()
	{
		activeSpawner.clear();
		base.clear ();
	}
	
}
