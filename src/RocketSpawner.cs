/*
 * Fires one rocket from its DynamicSpawner per preparation cycle. Every multiple of
 * rocketMountainsNumber mountains reinitialises the spawner. startPreparation resets the one-shot
 * flag and a countdown that each generated mountain lowers; preparation ends at zero. Removal is
 * requested at -2 once no rocket is moving.
 */
using UnityEngine;

public class RocketSpawner : SpecialObstacleEmiter
{
	public DynamicSpawner spawner;
	public int rocketMountainsNumber = 11;
	public int mountainsToBorderNumber = 6;
	
	protected int currentMountainsToBorderNumber;
	
	protected bool emitted;
	
	public override void emittObstacle ()
	{
		if ( !emitted )
		{
			Debug.Log("EMITING ROCKET! "+ Time.time);
			spawner.spawnNewItem();
			emitted = true;
		}
	}
	
	public override bool useAsDynamicMountain ()
	{
		return false;
	}
	
	protected float getDifficultyFactor ( int points )
	{
		return 1 + points/100f;
	}
	
	public override bool shouldUseObstacleEmitter (int points, int mountainsGenerated, float playTime)
	{
		if ( (mountainsGenerated%rocketMountainsNumber) == 0
			&& mountainsGenerated > 0)
		{
			// The difficulty here comes from the mountain count, so 22 mountains give a factor of
			// 1.22.
			spawner.init(getDifficultyFactor(mountainsGenerated));
			return true;
		}
		
		return false;
	}
	
	public bool shouldSpawnMountainOnBorder ()
	{
		// With the default of 6, this stays true until the fifth mountain generated after
		// preparation starts.
		return currentMountainsToBorderNumber >= 2; 
	}
	
	public override void clear ()
	{
		base.clear ();
		spawner.clear();
	}
	
	public override bool shouldBeRemoved ()
	{
		return currentMountainsToBorderNumber <= -2 && spawner.getMovingObjectsNumber() == 0;
	}
	
	public override void handleEmitter ()
	{
		spawner.handleSpawner();
	}
	
	public override void handleMountainGenerated ()
	{
		currentMountainsToBorderNumber--;
		
		if ( currentMountainsToBorderNumber <= 0 )
		{
			preparing = false;
		}
	} 
	
	public override DynamicMountain getDynamicMountainPrefab ()
	{
		return null;
	}
	
	public override void startPreparation ()
	{
		base.startPreparation ();
		emitted = false;
		currentMountainsToBorderNumber = mountainsToBorderNumber;
	}
}
