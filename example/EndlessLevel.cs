// The host's endless level prefab (GameManager.endlessLevel).
using UnityEngine;

/// <summary>
/// The endless level: an EndlessChopperLevel (victimsToCollect -1) with a start pad, two mountain
/// spawners, two mountain prefabs, rising water and a removal point that follows the camera.
/// </summary>
public static class EndlessLevel {
	public static GameObject build() {
		EndlessChopperLevel l = Parts.level<EndlessChopperLevel>("endless", "ENDLESS", "endless", -1);
		l.cameraFollow = false;
		l.initialLanding = Parts.landing(l.transform, 0, -3);
		l.landings = new Landing[] { l.initialLanding };
		l.mountainSpawners = new MountainSpawner[] { Parts.spawner(l.transform, "leftSpawner", -6, -2), Parts.spawner(l.transform, "rightSpawner", 2, 6) };
		l.mountainsPrefabs = new DynamicMountain[] { Parts.mountain<DynamicMountain>("mountainA", 2), Parts.mountain<DynamicMountain>("mountainB", 3) };
		l.baseFirstSpawn = Build.obj("firstSpawn", l.transform, 0, -1).transform;
		l.removeMountainPosition = Parts.followCamera(l, "removeMountain", -8);
		Parts.risingWater(l, -4.5f);
		return Build.prefab(l.gameObject);
	}
}
