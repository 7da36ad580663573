// The host's chapter level prefabs (GameManager.levels).
using UnityEngine;

/// <summary>
/// The chapter levels, between them every level part a chapter needs: 1 "EASY TAKE OFF" and 2 "HARBOUR"
/// (StarsLevel), 3 "MOUNTAIN RESCUE" (EndlessChopperLevel whose last mountain holds the destination pad).
/// </summary>
public static class ChapterLevels {
	/// <summary>
	/// Builds the three chapter levels in chapter order. Each builder finishes with Build.prefab,
	/// so each level is taken out of the scene before the next one is started.
	/// </summary>
	public static GameObject[] build() {
		return new GameObject[] { easyTakeOff(), harbour(), mountainRescue() };
	}

	static GameObject easyTakeOff() {
		// The third argument, 3, becomes victimsToCollect. Three pieces are placed below with
		// Parts.victim: a Victim, a Fuel and a Flag.
		StarsLevel l = Parts.level<StarsLevel>("level1", "EASY TAKE OFF", "l1", 3);
		Transform t = l.transform;
		l.hint = "HOLD AN ARROW TO FLY";
		l.maxFollowHeight = 0;
		l.initialLanding = Parts.landing(t, -6.5f, -3);
		l.destLanding = Parts.landing(t, 5, -3);
		l.landings = new Landing[] { l.initialLanding, l.destLanding };
		// risingWater wires the water, DeathArea and cameraBottomPoint into the level and returns
		// the MovingWater, so the speed is set on that object. Its 2-high box is centred at -5.5,
		// so it spans -6.5 to -4.5, just below the pads at -3.
		Parts.risingWater(l, -4.5f).currentDestSpeed = 0.08f;
		Parts.victim<Victim>(t, -3.9f, -3.65f);
		Parts.victim<Fuel>(t, -1, -0.8f);
		Flag flag = Parts.victim<Flag>(t, 1.4f, 0.9f);
		// Both flag sprites are children of the flag, so they sit at its position.
		flag.flags = new PackedSprite[] { Build.add<PackedSprite>("flagRed", flag.transform), Build.add<PackedSprite>("flagBlue", flag.transform) };
		Parts.obstacle(t, -3, 2.5f, 2, 1).name = "rock";
		// The blades sit at the origin of a separate windmill object placed at (3.5, 2.5).
		RotateRotor blades = Build.add<RotateRotor>("blades", Build.obj("windmill", t, 3.5f, 2.5f).transform);
		blades.speed = 90;
		// The gondola is a child of the blades, one unit out along their local x axis.
		Build.add<AlwaysTop>("gondola", blades.transform, 1, 0);
		// The action holds the blades it works on, and it is listed in the level's actions.
		RotorChangeDirectionAction reverse = Build.add<RotorChangeDirectionAction>("windChange", t);
		reverse.rotor = blades;
		reverse.pointsForAction = 1;
		l.actions = new CollectedAction[] { reverse };
		return Build.prefab(l.gameObject);
	}

	static GameObject harbour() {
		StarsLevel l = Parts.level<StarsLevel>("level2", "HARBOUR", "l2", 2);
		Transform t = l.transform;
		l.maxFollowHeight = 3;
		l.initialLanding = Parts.landing(t, -6.5f, -3);
		l.destLanding = Parts.landing(t, 0.5f, -3);
		l.landings = new Landing[] { l.initialLanding, l.destLanding };
		// The path points are children of the level root, not of the moving pad, so they stay
		// where they are while the pad slides between them.
		PathMovingObject slide = l.destLanding.gameObject.AddComponent<PathMovingObject>();
		slide.path = new Transform[] { Build.obj("slideLeft", t, 0.5f, -3).transform, Build.obj("slideRight", t, 2.5f, -3).transform };
		// Only the right end gets z 2, so the path changes depth as well as x. The left end keeps
		// z 0.
		slide.path[1].position = new Vector3(2.5f, -3, 2);
		slide.speed = 0.5f;
		l.destLanding.gameObject.AddComponent<ConstantLocalZ>();
		// This is still water, so this level gets no DeathArea and no cameraBottomPoint.
		Parts.water(t, -4.5f);
		Parts.victim<Victim>(t, -3.1f, 0.8f);
		Parts.victim<Victim>(t, -5, 2.7f);
		DynamicSpawner birds = Build.add<DynamicSpawner>("birds", t);
		birds.startPosition = Build.obj("birdsStart", t, -10, 4.5f).transform;
		birds.destPosition = Build.obj("birdsEnd", t, 10, 4.5f).transform;
		birds.itemsDir = Direction.RIGHT;
		birds.initialTimeout = 1;
		birds.spawnTimeout = 4;
		birds.maxRandomDiff = 0;
		// The bird is built at the scene root and made a prefab at the end. Its model is an
		// obstacle, so its 0.6 x 0.3 box is on the obstacle layer.
		SpriteMovingObject bird = Build.add<SpriteMovingObject>("bird");
		bird.model = Parts.obstacle(bird.transform, 0, 0, 0.6f, 0.3f).transform;
		bird.sprite = bird.model.gameObject.AddComponent<PackedSprite>();
		bird.sprite.width = 0.6f;
		birds.movingObjectPrefabs = new GameObject[] { Build.prefab(bird.gameObject) };
		l.dynamicSpawners = new DynamicSpawner[] { birds };
		Pump pump = Build.add<Pump>("pump", t, -7.5f, 1);
		pump.toRotateTransform = Build.obj("pumpArm", pump.transform).transform;
		pump.minZRot = -20;
		pump.maxZRot = 20;
		pump.rotateSpeed = 40;
		pump.waitTimeout = 0.5f;
		// The head is a child of the pump's arm at (1, 0), so the rod's relativeTransform follows
		// the arm as it turns.
		Build.add<PumpLine>("pumpRod", t, -6.5f, 0).relativeTransform = Build.obj("pumpHead", pump.toRotateTransform, 1, 0).transform;
		GameObjectSwitcher gate = Build.add<GameObjectSwitcher>("gate", t, 6, 0);
		gate.gameObj = Parts.obstacle(gate.transform, 0, 0, 0.3f, 3);
		gate.gameObj.name = "gateBeam";
		gate.currentlyActive = true;
		gate.initialTimeout = gate.switchTimeout = 2;
		ParticleSwitcher vent = Build.add<ParticleSwitcher>("steamVent", t, 3, -4.5f);
		vent.gameObject.AddComponent<AudioSource>();
		vent.particleAudio = Build.clip("steamClip");
		vent.particleSystem = Build.add<ParticleSystem>("steam", vent.transform);
		// The blast box is 3 high and centred 1.5 above the vent, so it spans y -4.5 to -1.5. It
		// starts inactive.
		vent.colliderObject = Parts.obstacle(vent.transform, 0, 1.5f, 0.6f, 3);
		vent.colliderObject.name = "steamBlast";
		vent.colliderObject.SetActive(false);
		vent.initialTimeout = 1;
		vent.switchTimeout = 2;
		MovingInsideCameraObject clouds = Build.add<MovingInsideCameraObject>("clouds", t, 0, 6);
		// This assignment replaces the array. Any followCamera call made before this line would
		// lose its entry, because followCamera appends to this array.
		l.movingCameraObjects = new MovingInsideCameraObject[] { clouds };
		Build.add<RotorScale>("patrolRotor", Build.add<MapChopper>("patrol", t, 6.5f, 3).transform, 0, 0.3f);
		return Build.prefab(l.gameObject);
	}

	static GameObject mountainRescue() {
		EndlessChopperLevel l = Parts.level<EndlessChopperLevel>("level3", "MOUNTAIN RESCUE", "l3", 3);
		Transform t = l.transform;
		l.cameraFollow = false;
		l.cameraMoving = true;
		l.initialLanding = Parts.landing(t, -1.5f, -3);
		// The initial pad is listed twice and no destLanding is set. The only other pad is the one
		// inside the landingRock prefab.
		l.landings = new Landing[] { l.initialLanding, l.initialLanding };
		Parts.risingWater(l, -4.5f);
		// followCamera appends to movingCameraObjects, after the cameraBottom entry that
		// risingWater added.
		l.removeMountainPosition = Parts.followCamera(l, "removeMountains", -12);
		// Each spawner's left and right points coincide, at x -2 and x 2.
		l.mountainSpawners = new MountainSpawner[] { Parts.spawner(t, "leftSide", -2, -2), Parts.spawner(t, "rightSide", 2, 2) };
		l.baseFirstSpawn = Build.obj("firstMountain", t, 0, -1).transform;
		l.minYMargin = l.maxYMargin = 2;
		DynamicMountain rock = Parts.mountain<DynamicMountain>("rock", 1.2f);
		rock.victimSpawnPoint.localPosition = new Vector3(0, 0.9f, 0);
		l.mountainsPrefabs = new DynamicMountain[] { rock };
		DynamicLandingMountain top = Build.prefab(Build.add<DynamicLandingMountain>("landingRock"));
		// Bottom, base and victim spawn all share one point, 0.5 below the prefab's root.
		top.bottomPoint = top.basePoint = top.victimSpawnPoint = Build.obj("bottom", top.transform, 0, -0.5f).transform;
		// The pad's 0.3-high box centred at 0.15 spans 0 to 0.3 above the root.
		top.landing = Parts.landing(top.transform, 0, 0.15f);
		l.landingMountainPrefab = top;
		PathMovingObject kite = Build.add<PathMovingObject>("kite", t, 0, 3);
		kite.bezier = true;
		// The first and last points are both (0, 3), the kite's own position, so the path ends
		// where it begins.
		kite.path = new Transform[] {
			Build.obj("kite1", t, 0, 3).transform, Build.obj("kite2", t, 1.5f, 4.5f).transform, Build.obj("kite3", t, 0, 6).transform,
			Build.obj("kite4", t, -1.5f, 4.5f).transform, Build.obj("kite5", t, 0, 3).transform };
		Build.add<PlaceObject>("kiteLight", t).relativeTransform = kite.transform;
		return Build.prefab(l.gameObject);
	}
}
