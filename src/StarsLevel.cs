/*
 * A level that rates finish times with stars and ticks its dynamic spawners. init adds
 * initialDynamicMountains to the base list and initializes those mountains and the spawners. The
 * spawners then advance in handleLevel, and also in handleEnvironment, but only while waiting.
 */
using UnityEngine;

public class StarsLevel : ChopperLevel {

	public float[] timeForStars = new float[]{20, 12};

	public DynamicMountain[] initialDynamicMountains;
	public DynamicSpawner[] dynamicSpawners;

	protected int[] moneyForStars = new int[]{20, 30, 40};


	
	public float difficulty = 1f;
	public override void init (GameEngine main, Chopper chop)
	{
		base.init(main, chop);
		
		Debug.Log("Initiating obstacles");
		
		dynamicMountains.AddRange(initialDynamicMountains);
		for(int i = 0; i < dynamicMountains.Count; i++){
			dynamicMountains[i].init(this, this);
		}
		
		for(int i = 0; i < dynamicSpawners.Length; i++){
			dynamicSpawners[i].init(difficulty);
		}

		if (currentChopper != null && currentChopper.needsVictims ()) {
			currentChopper.initVictims (this.transform);
			
		}
	}

	public override int getMoneyForStars (int stars)
	{
		// stars must be 1 to 3; any other value falls outside moneyForStars.
		return moneyForStars [stars - 1];
	}

	public override void clear ()
	{
		base.clear ();
		for(int i = 0; i < dynamicSpawners.Length; i++){
			dynamicSpawners[i].clear();
		}
	}
	
	public override void handleEnvironment(bool isWaiting){
		base.handleEnvironment(isWaiting);
		if (isWaiting) {
				for(int i = 0; i < dynamicSpawners.Length; i++){
					dynamicSpawners[i].handleSpawner();
				}
				
		}
	}
	public override void handleLevel ()
	{
		base.handleLevel ();
			for(int i = 0; i < dynamicSpawners.Length; i++){
				dynamicSpawners[i].handleSpawner();
			}
	}

	public override int getStarsForTime (float time)
	{
		for(int i = 0; i < timeForStars.Length; i++){
			// Thresholds run from slowest down. With {20, 12}, a time of 25 gives 1 star, 15 or 20
			// gives 2, and 12 or less gives 3.
			if(time > timeForStars[i]){
				return i + 1;
			}
		}
		return 3;
	}
}
