// The host's building kit: objects, colliders, labels, clips and the level pieces, with blank art.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>Helpers the scene and the level files build with.</summary>
public static class Build {
	/// <summary>A new object at local (x, y) under parent, or at world (x, y) without one.</summary>
	public static GameObject obj(string name, Transform parent = null, float x = 0, float y = 0) {
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	public static T add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component {
		return obj(name, parent, x, y).AddComponent<T>();
	}

	public static void box(GameObject g, float w, float h, bool trigger = false) {
		BoxCollider2D b = g.AddComponent<BoxCollider2D>();
		b.size = new Vector2(w, h);
		b.isTrigger = trigger;
	}

	public static SpriteText label(string name, Transform parent, string text) {
		SpriteText t = add<SpriteText>(name, parent);
		t.Text = text;
		return t;
	}

	/// <summary>Fills null AudioClip and empty AudioClip[] (n clips) fields with blank clips named after the field.</summary>
	public static void clips(Component c, int n = 2) {
		foreach (FieldInfo f in c.GetType().GetFields()) {
			if (f.FieldType == typeof(AudioClip) && f.GetValue(c) == null) f.SetValue(c, clip(f.Name));
			if (f.FieldType == typeof(AudioClip[]) && ((Array)f.GetValue(c)).Length == 0) {
				AudioClip[] a = new AudioClip[n];
				for (int i = 0; i < n; i++) a[i] = clip(f.Name + i);
				f.SetValue(c, a);
			}
		}
	}

	public static AudioClip clip(string name) { return new AudioClip { name = name }; }

	/// <summary>Takes the hierarchy out of the scene as a prefab.</summary>
	public static T prefab<T>(T root) where T : Component { Engine.makePrefab(root.gameObject); return root; }
	public static GameObject prefab(GameObject root) { Engine.makePrefab(root); return root; }
}

/// <summary>Destroys its object some seconds after it starts.</summary>
public class Expire : MonoBehaviour {
	public float seconds = 1f;
	void Start() { Destroy(gameObject, seconds); }
}

/// <summary>Level pieces shared by the level files.</summary>
public static class Parts {
	public static GameObject explosion, victimPrefab;

	/// <summary>Makes the shared prefabs; Scene.build calls it first.</summary>
	public static void begin() {
		explosion = Build.prefab(Build.add<Expire>("explosion").gameObject);
		victimPrefab = Build.prefab(victim<Victim>(null, 0, 0).gameObject);
	}

	public static T level<T>(string name, string title, string key, int victims) where T : ChopperLevel {
		T l = Build.add<T>(name);
		l.music = Build.clip(name + "Music");
		l.levelTitle = title;
		l.levelKey = key;
		l.androidLeaderboard = "board_" + key;
		l.victimsToCollect = victims;
		return l;
	}

	public static Landing landing(Transform parent, float x, float y) {
		Landing l = Build.add<Landing>("landing", parent, x, y);
		l.gameObject.tag = "landing";
		Build.box(l.gameObject, 1.6f, 0.3f);
		l.chopperSpawnPoint = Build.obj("spawn", l.transform, 0, 0.4f).transform;
		return l;
	}

	public static T victim<T>(Transform parent, float x, float y) where T : Victim {
		T v = Build.add<T>(typeof(T).Name.ToLower(), parent, x, y);
		v.gameObject.tag = "collectable";
		Build.box(v.gameObject, 0.4f, 0.6f, true);
		v.gameObject.AddComponent<AudioSource>();
		v.explosionPrefab = explosion;
		Build.clips(v);
		return v;
	}

	public static GameObject obstacle(Transform parent, float x, float y, float w, float h) {
		GameObject g = Build.obj("obstacle", parent, x, y);
		g.layer = GameEngine.OBSTACLE_LAYER;
		Build.box(g, w, h);
		return g;
	}

	/// <summary>Still water, its top at y.</summary>
	public static GameObject water(Transform parent, float y) {
		GameObject g = Build.obj("water", parent, 0, y - 1);
		g.layer = GameEngine.WATER_LAYER;
		Build.box(g, 60, 2);
		return g;
	}

	/// <summary>The level's rising water (top at y) with its DeathArea.</summary>
	public static MovingWater risingWater(ChopperLevel level, float y) {
		MovingWater w = water(level.transform, y).AddComponent<MovingWater>();
		w.gameObject.AddComponent<Rigidbody2D>();
		DeathArea d = Build.add<DeathArea>("deathArea", w.transform, 0, 1);
		Build.box(d.gameObject, 60, 0.2f, true);
		level.water = w;
		level.deathArea = d;
		level.cameraBottomPoint = followCamera(level, "cameraBottom", y - 1);
		return w;
	}

	/// <summary>A point at (0, y) that moves with the camera.</summary>
	public static Transform followCamera(ChopperLevel level, string name, float y) {
		MovingInsideCameraObject m = Build.add<MovingInsideCameraObject>(name, level.transform, 0, y);
		m.moveFactor = 1;
		level.movingCameraObjects = level.movingCameraObjects.Append(m).ToArray();
		return m.transform;
	}

	/// <summary>A mountain prefab: a ledge of width w, 0.5 high, centred at x, with one victim location on top.</summary>
	public static T mountain<T>(string name, float w, float x = 0) where T : DynamicMountain {
		T m = Build.add<T>(name);
		obstacle(m.transform, x, 0, w, 0.5f);
		m.bottomPoint = m.basePoint = Build.obj("bottom", m.transform, 0, -0.25f).transform;
		m.victimSpawnPoint = Build.obj("victimSpawn", m.transform, 0, 0.55f).transform;
		m.victimLocations = new Transform[] { m.victimSpawnPoint };
		m.victimPrefabs = new GameObject[] { victimPrefab };
		return Build.prefab(m);
	}

	public static MountainSpawner spawner(Transform parent, string name, float left, float right) {
		MountainSpawner s = Build.add<MountainSpawner>(name, parent);
		s.leftLoc = Build.obj("left", s.transform, left).transform;
		s.rightLoc = Build.obj("right", s.transform, right).transform;
		return s;
	}
}
