// The host's online race level prefab (GameManager.raceLevel).
using UnityEngine;

/// <summary>
/// The online race: an OnlineTwoPlayerMultiplayer with three victims to collect, the left and right
/// pads (landings 0 and 1), two mountain spawners, a mountain prefab and rising water.
/// </summary>
public static class RaceLevel {
	public static GameObject build() {
		OnlineTwoPlayerMultiplayer l = Parts.level<OnlineTwoPlayerMultiplayer>("race", "RACE", "race", 3);
		l.cameraFollow = false;
		l.landings = new Landing[] { Parts.landing(l.transform, -5, -3), Parts.landing(l.transform, 5, -3) };
		l.initialLanding = l.landings[0];
		l.destLanding = l.landings[1];
		l.mountainSpawners = new MountainSpawner[] { Parts.spawner(l.transform, "leftSpawner", -6, -2), Parts.spawner(l.transform, "rightSpawner", 2, 6) };
		l.mountainsPrefabs = new DynamicMountain[] { Parts.mountain<DynamicMountain>("raceMountain", 2) };
		l.baseFirstSpawn = Build.obj("firstSpawn", l.transform, 0, -1).transform;
		l.removeMountainPosition = Parts.followCamera(l, "removeMountain", -8);
		Parts.risingWater(l, -4.5f);
		return Build.prefab(l.gameObject);
	}
}
