// The host's endless level prefab (GameManager.endlessLevel).
using UnityEngine;

/// <summary>
/// The endless level: ledges out of both sides with a victim on each tip, a RocketSpawner, a PlaneSpecialEmiter,
/// rocks and clouds from two DecorationsGenerators, rising water.
/// </summary>
public static class EndlessLevel {
	public static GameObject build() {
		EndlessChopperLevel l = Parts.level<EndlessChopperLevel>("endless", "ENDLESS", "endless", -1);
		l.cameraFollow = false;
		l.initialLanding = Parts.landing(l.transform, 0, -3);
		l.landings = new Landing[] { l.initialLanding };
		l.mountainSpawners = new MountainSpawner[] {
			Parts.spawner(l.transform, "leftSpawner", -3.5f, -1.5f), Parts.spawner(l.transform, "rightSpawner", 1.5f, 3.5f) };
		DynamicMountain longLedge = ledge<DynamicMountain>("ledgeRightLong", 1, 5);
		longLedge.minimalPointsToSpawn = 3;
		// The crate stays put: nothing calls DynamicMovingObstacle.startItem.
		DynamicMovingObstacle crane = ledge<DynamicMovingObstacle>("craneLeft", 0, 4);
		crane.mobject = mover("crate", crane.transform, -3, 0.75f, 0.6f, 1, 0, true);
		l.mountainsPrefabs = new DynamicMountain[] {
			ledge<DynamicMountain>("ledgeLeft", 0, 3), ledge<DynamicMountain>("ledgeRight", 1, 3), crane, longLedge };
		l.minYMargin = 1;
		l.maxYMargin = 2;
		l.baseFirstSpawn = Build.obj("firstSpawn", l.transform, 0, -2.65f).transform;
		l.removeMountainPosition = Parts.followCamera(l, "removeMountain", -8);
		Parts.risingWater(l, -4.5f);
		l.specialsEmitters = new SpecialObstacleEmiter[] { rocket(l), planes(l) };
		l.decorationGenerators = new DecorationsGenerator[] { decorations(l, "left", -8.5f, -6.5f), decorations(l, "right", 6.5f, 8.5f) };
		return Build.prefab(l.gameObject);
	}

	/// <summary>A mountain of width w from its tip at the root out to the left (side 0) or right (side 1) border.</summary>
	static T ledge<T>(string name, int side, float w) where T : DynamicMountain {
		T m = Parts.mountain<T>(name, w, side == 0 ? -w / 2 : w / 2);
		m.sideSupported = new bool[] { side == 0, side == 1 };
		m.numberInList = 2;
		return m;
	}

	/// <summary>A SpriteMovingObject of w x h (solid: an obstacle), under parent or else a prefab.</summary>
	static SpriteMovingObject mover(string name, Transform parent, float x, float y, float w, float h, float speed, bool solid) {
		SpriteMovingObject o = Build.add<SpriteMovingObject>(name, parent, x, y);
		o.model = Build.obj("model", o.transform).transform;
		o.sprite = o.model.gameObject.AddComponent<PackedSprite>();
		o.sprite.width = w;
		o.sprite.height = h;
		o.horizontal = w > h;
		o.initialSpeed = speed;
		if (solid) {
			o.gameObject.layer = GameEngine.OBSTACLE_LAYER;
			Build.box(o.gameObject, w, h);
		}
		return parent == null ? Build.prefab(o) : o;
	}

	static DynamicSpawner spawner(string name, Transform parent, Transform start, Transform dest, Direction dir, GameObject item) {
		DynamicSpawner s = Build.add<DynamicSpawner>(name, parent);
		s.startPosition = start;
		s.destPosition = dest;
		s.itemsDir = dir;
		s.movingObjectPrefabs = new GameObject[] { item };
		return s;
	}

	/// <summary>The rocket, up the middle through the camera's view.</summary>
	static RocketSpawner rocket(EndlessChopperLevel l) {
		RocketSpawner r = Build.add<RocketSpawner>("rocketSpawner", l.transform);
		r.rocketMountainsNumber = 6;
		r.mountainsToBorderNumber = 4;
		r.spawner = spawner("rockets", r.transform, Parts.followCamera(l, "rocketStart", -6), Parts.followCamera(l, "rocketEnd", 6),
			Direction.UP, mover("rocket", null, 0, 0, 0.3f, 1.2f, 6, true).gameObject);
		r.spawner.continueSpawning = false;
		return r;
	}

	/// <summary>A DynamicPlaneSpawner prefab with two lanes, items flying right and left.</summary>
	static DynamicPlaneSpawner planeSpawner(string name, GameObject item, bool clouds) {
		DynamicPlaneSpawner p = Build.add<DynamicPlaneSpawner>(name);
		p.hasPredefinedXPos = true;
		p.bottomPoint = p.basePoint = Build.obj("bottom", p.transform, 0, -0.5f).transform;
		p.victimSpawnPoint = Build.obj("top", p.transform, 0, 0.5f).transform;
		Transform left = Build.obj("left", p.transform, -10).transform, right = Build.obj("right", p.transform, 10).transform;
		p.planesSpawners = new DynamicSpawner[] {
			spawner(name + "Right", p.transform, left, right, Direction.RIGHT, item), spawner(name + "Left", p.transform, right, left, Direction.LEFT, item) };
		foreach (DynamicSpawner s in p.planesSpawners) {
			s.hasInitialItem = true;
			s.randomizeX = true;
			s.endlessClouds = clouds;
			s.spawnTimeout = 4;
		}
		return Build.prefab(p);
	}

	static PlaneSpecialEmiter planes(EndlessChopperLevel l) {
		PlaneSpecialEmiter e = Build.add<PlaneSpecialEmiter>("planeEmitter", l.transform);
		e.emitEveryPoints = 5;
		e.minPoints = 5;
		e.planeSpawner = planeSpawner("planes", mover("plane", null, 0, 0, 1.2f, 0.4f, 1.5f, true).gameObject, false);
		return e;
	}

	/// <summary>Rocks (and, on the right, clouds) up one side between x1 and x2.</summary>
	static DecorationsGenerator decorations(EndlessChopperLevel l, string side, float x1, float x2) {
		DecorationsGenerator g = Build.add<DecorationsGenerator>(side + "Decorations", l.transform);
		g.leftLoc = Build.obj("left", g.transform, x1).transform;
		g.rightLoc = Build.obj("right", g.transform, x2).transform;
		g.initialSpawnPos = Build.obj("initialSpawn", g.transform, 0, -5).transform;
		g.itemSpawnPoint = Parts.followCamera(l, side + "DecorationsSpawn", 6);
		g.itemsParent = g.transform;
		g.minDecorationYDiff = 3;
		g.randomDEcorationYDiff = 1.5f;
		g.initialDecorationsNum = 4;
		DynamicMountain rock = Build.add<DynamicMountain>(side + "Rock");
		g.mountainsPrefabs = side == "left" ? new DynamicMountain[] { Build.prefab(rock) }
			: new DynamicMountain[] { Build.prefab(rock), planeSpawner("clouds", mover("cloud", null, 0, 0, 2, 1, 0.5f, false).gameObject, true) };
		return g;
	}
}
