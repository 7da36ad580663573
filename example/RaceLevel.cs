// The host's online race level prefab (GameManager.raceLevel).
using UnityEngine;

/// <summary>
/// The online race: one target victim on a mountain halfway between the two pads, where the players start.
/// From the left pad: hold RightArrow 1.8 s, then fall onto the victim.
/// </summary>
public static class RaceLevel {
	public static GameObject build() {
		OnlineTwoPlayerMultiplayer l = Parts.level<OnlineTwoPlayerMultiplayer>("race", "RACE", "race", 1);
		l.cameraFollow = false;
		l.landings = new Landing[] { Parts.landing(l.transform, -5, -3), Parts.landing(l.transform, 5, -3) };
		l.initialLanding = l.landings[0];
		l.destLanding = l.landings[1];
		l.mountainSpawners = new MountainSpawner[] { Parts.spawner(l.transform, "leftSpawner", -3, -1), Parts.spawner(l.transform, "rightSpawner", 1, 3) };
		DynamicMountain m = Parts.mountain<DynamicMountain>("raceMountain", 2);
		m.hasPredefinedXPos = true;
		l.mountainsPrefabs = new DynamicMountain[] { m };
		l.baseFirstSpawn = Build.obj("firstSpawn", l.transform, 0, -2.05f).transform;
		l.removeMountainPosition = Build.obj("removeMountain", l.transform, 0, -8).transform;
		Parts.risingWater(l, -4.5f);
		return Build.prefab(l.gameObject);
	}
}
