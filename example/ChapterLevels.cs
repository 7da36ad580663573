// The host's chapter level prefabs (GameManager.levels).
using UnityEngine;

/// <summary>
/// The three chapter levels. Level 1: start pad at (-5, -3), one victim at (-2, 0.3), the destination
/// pad at (1, -3), a block above the victim (obstacle) and still water at y -4.5. Levels 2 and 3 copy
/// its shape for now.
/// </summary>
public static class ChapterLevels {
	public static GameObject[] build() {
		return new GameObject[] {
			level("level1", "EASY TAKE OFF", "HOLD AN ARROW TO FLY", "l1"),
			level("level2", "SECOND FLIGHT", "", "l2"),
			level("level3", "THIRD FLIGHT", "", "l3") };
	}

	static GameObject level(string name, string title, string hint, string key) {
		StarsLevel l = Parts.level<StarsLevel>(name, title, key, 1);
		l.hint = hint;
		l.initialLanding = Parts.landing(l.transform, -5, -3);
		l.destLanding = Parts.landing(l.transform, 1, -3);
		l.landings = new Landing[] { l.initialLanding, l.destLanding };
		Parts.victim(l.transform, -2, 0.3f);
		Parts.obstacle(l.transform, -2, 3, 2, 1);
		Parts.water(l.transform, -4.5f);
		return Build.prefab(l.gameObject);
	}
}
