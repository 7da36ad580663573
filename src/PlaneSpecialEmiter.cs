/*
 * Emitter that contributes the plane spawner as a whole dynamic mountain instead of emitting
 * obstacles itself.
 */
using UnityEngine;

public class PlaneSpecialEmiter : SpecialObstacleEmiter
{
	public DynamicPlaneSpawner planeSpawner;
	public int emitEveryPoints = 5;
	public int minPoints = 5;
	
	public override bool shouldUseObstacleEmitter (int points, int mountains, float playTime)
	{
		// The test uses the mountain count. With the defaults it fires at 10, 15, 20 and so on,
		// but not at 5.
		if ( (mountains%emitEveryPoints) == 0 && mountains > minPoints)
		{
			return true;
		}
		
		return false;
	}
	
	public override bool useAsDynamicMountain ()
	{
		return true;
	}
	
	public override void emittObstacle ()
	{
		
	}
	
	public override DynamicMountain getDynamicMountainPrefab ()
	{
		Debug.Log("RETURNIGN SPECIAL PREFAB!");
		return planeSpawner;
	}
}
