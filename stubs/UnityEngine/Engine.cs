// Stand-in for the Unity engine (UnityEngine): the player loop and the host-only API (scene build, prefabs, frames, input).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
#pragma warning disable SYSLIB0050

namespace UnityEngine {
	/// <summary>Host-only player: build between beginScene() and endScene() (Awake/OnEnable wait for it); step() runs a frame.</summary>
	public static class Engine {
		/// <summary>Game seconds per frame at timeScale 1.</summary>
		public static float frameStep = 0.02f;
		/// <summary>Set by Application.Quit.</summary>
		public static bool quitRequested;
		/// <summary>Exceptions thrown by the game's messages and coroutines.</summary>
		public static int errors;

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static bool building;
		internal static int frame;
		internal static double now;
		static List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		static Dictionary<(Type, string, bool), (MethodInfo, int)> methods = new Dictionary<(Type, string, bool), (MethodInfo, int)>();

		public static void beginScene() { building = true; }

		public static void endScene() {
			building = false;
			foreach (Component c in components.ToArray())
				if (c.inActiveScene) wake(c);
		}

		/// <summary>Takes the hierarchy out of the scene.</summary>
		public static void makePrefab(GameObject root) { root.prefab = true; }

		/// <summary>Unloads the scene, then clears time, input, prefs and the random seed.</summary>
		public static void reset() {
			foreach (GameObject g in objects.ToArray()) if (!g.destroyed && (object)g.transform.p == null) destroyNow(g);
			foreach (GameObject g in objects) g.destroyed = true;
			foreach (Component c in components) c.destroyed = true;
			objects.Clear(); components.Clear(); routines.Clear(); doomed.Clear(); touching.Clear();
			building = false; quitRequested = false; errors = 0;
			frame = 0; now = 0; Time.timeScale = 1f;
			Input.clear();
			PlayerPrefs.clear();
			Random.seed = 0;
		}

		/// <summary>One frame: Start, Update, coroutines, destroys, physics, destroys, input flags cleared.</summary>
		public static void step() {
			frame++;
			// Game time advances by a fixed step each frame, while Unity measures real elapsed
			// time.
			Time.deltaTime = frameStep * Time.timeScale;
			now += Time.deltaTime;
			if (building) endScene();
			for (bool again = true; again; ) {
				again = false;
				foreach (Component c in components.ToArray()) {
					MonoBehaviour m = c as MonoBehaviour;
					if (m != null && m.live && !m.started && !m.destroyed) { m.started = again = true; call(m, "Start"); }
				}
			}
			foreach (Component c in components.ToArray())
				if (c.started && ((Behaviour)c).live && !c.destroyed) call(c, "Update");
			foreach (Coroutine r in routines.ToArray())
				if (r.ready()) r.advance();
			routines.RemoveAll(r => r.done);
			destroyDue();
			// Physics runs once per frame after Update and coroutines, while Unity steps physics
			// before Update on its fixed timestep; FixedUpdate and LateUpdate are never called
			// here.
			physics();
			destroyDue();
			objects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
			Input.endFrame();
		}

		static void destroyDue() {
			for (bool any = true; any; ) {
				any = false;
				foreach (KeyValuePair<Object, double> d in doomed.ToArray())
					if (d.Value <= now + 1e-6) { doomed.Remove(d); destroyNow(d.Key); any = true; }
			}
		}

		public static void setKey(KeyCode key, bool down) { Input.set(Input.keys, key, down); }
		public static void setMouseButton(int button, bool down) { Input.set(Input.buttons, button, down); }
		public static void setMousePosition(Vector3 screenPoint) { Input.mousePosition = screenPoint; }
		/// <summary>Adds or replaces a touch; after a frame it becomes Stationary, or goes if Ended.</summary>
		public static void setTouch(int fingerId, Vector2 position, TouchPhase phase) { Input.setTouch(new Touch(fingerId, position, phase)); }
		/// <summary>PlayerPrefs from the file, if any; PlayerPrefs.Save() writes it.</summary>
		public static void loadPrefs(string path) { PlayerPrefs.load(path); }

		internal static void attach(GameObject g, Component c) {
			c.go = g;
			g.comps.Add(c);
			components.Add(c);
		}

		internal static void fillDefaults(Component c) {
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
				if (f.IsInitOnly || f.GetValue(c) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(c, "");
				else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (isList(t)) f.SetValue(c, Activator.CreateInstance(t));
			}
		}
		static bool isList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static void wake(Component c) {
			if (c.destroyed || !c.go.activeInHierarchy) return;
			if (!c.awoken) { c.awoken = true; call(c, "Awake"); }
			Behaviour b = c as Behaviour;
			if (b != null && b._enabled && !b.live && !b.destroyed && c.go.activeInHierarchy) { b.live = true; call(c, "OnEnable"); }
		}

		/// <summary>OnDisable; coroutines stop unless only the component is disabled.</summary>
		static void sleep(Component c, bool stopRoutines) {
			Behaviour b = c as Behaviour;
			if (b != null && b.live) { b.live = false; call(c, "OnDisable"); }
			if (stopRoutines) foreach (Coroutine r in routines) if (r.owner == c) r.done = true;
		}

		static void eachInTree(GameObject g, Action<GameObject> a) {
			a(g);
			foreach (Transform ch in g.transform.children.ToArray()) eachInTree(ch.go, a);
		}

		internal static void hierarchyChanged(GameObject g, bool wasActive, bool wasInScene) {
			bool before = wasActive && wasInScene, after = g.activeInHierarchy && g.inScene;
			if (building || before == after) return;
			eachInTree(g, x => {
				foreach (Component c in x.comps.ToArray()) if (after) wake(c); else sleep(c, true);
			});
		}

		internal static void setEnabled(Behaviour b, bool v) {
			if (b._enabled == v) return;
			b._enabled = v;
			if (!b.awoken || building || !b.inActiveScene) return;
			if (v) wake(b); else sleep(b, false);
		}

		/// <summary>Calls a message method by name (public or not, up the class chain), if there is one.</summary>
		internal static void call(Component c, string name, object arg = null) {
			var m = find(c.GetType(), name, arg != null);
			if (m.Item1 == null) return;
			try {
				IEnumerator e = m.Item1.Invoke(c, m.Item2 == 0 ? null : new object[] { arg }) as IEnumerator;
				if (e != null) ((MonoBehaviour)c).StartCoroutine(e);
			}
			catch (TargetInvocationException ex) { logException(ex.InnerException); }
		}

		static (MethodInfo, int) find(Type type, string name, bool hasArg) {
			var key = (type, name, hasArg);
			(MethodInfo, int) found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found.Item1 == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					int n = m.GetParameters().Length;
					if (m.Name == name && n <= 1 && (found.Item1 == null || n == (hasArg ? 1 : 0))) found = (m, n);
				}
			}
			return methods[key] = found;
		}

		internal static void logException(Exception ex) {
			errors++;
			Debug.Log(string.Join("\n", Array.FindAll(ex.ToString().Split('\n'), l => !l.Contains("System.Reflection") && !l.Contains("InvokeStub"))));
		}

		internal static GameObject instantiate(GameObject src) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = cloneTree(src, null, map);
			copy.name = src.name + "(Clone)";
			copy.transform.lp = src.transform.position;
			copy.transform.lr = src.transform.rotation;
			foreach (KeyValuePair<Object, Object> e in map)
				if (e.Key is Component) copyFields(e.Key, e.Value, map);
			if (!building && copy.activeInHierarchy) hierarchyChanged(copy, false, true);
			return copy;
		}

		static GameObject cloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map) {
			GameObject g = new GameObject(src.name);
			g.tag = src.tag; g.layer = src.layer; g.self = src.self;
			Transform st = src.transform, t = g.transform;
			t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
			if (parent != null) { t.p = parent.transform; parent.transform.children.Add(t); }
			map[src] = g; map[st] = t;
			foreach (Component c in src.comps) {
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				attach(g, n);
				map[c] = n;
			}
			foreach (Transform ch in st.children) cloneTree(ch.go, g, map);
			return g;
		}

		/// <summary>Copies the fields Unity serializes; references into the copy point at the copies.</summary>
		static void copyFields(Object from, Object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(object); t = t.BaseType) {
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					// Outside the engine's own classes only public fields are copied, so a private
					// field marked [SerializeField] keeps its default in the clone, unlike Unity,
					// which copies it.
					if (!engine && (!f.IsPublic || f.FieldType.IsInterface)) continue;
					f.SetValue(to, copyValue(f.GetValue(from), map));
				}
			}
		}

		static object copyValue(object v, Dictionary<Object, Object> map) {
			if (v == null || v is string || v.GetType().IsValueType) return v;
			Object o = v as Object;
			if (o != null) { Object r; return map.TryGetValue(o, out r) ? r : o; }
			Array a = v as Array;
			if (a != null) {
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(copyValue(a.GetValue(i), map), i);
				return n;
			}
			Type t = v.GetType();
			if (isList(t)) {
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(copyValue(e, map));
				return n;
			}
			// Any other object, such as an instance of a [Serializable] class, is shared by
			// reference with the original, while Unity's Instantiate gives the clone its own copy.
			return v;
		}

		internal static void destroyLater(Object o, float t) {
			if ((object)o != null) doomed.Add(new KeyValuePair<Object, double>(o, now + t));
		}

		static void destroyNow(Object o) {
			if (o.destroyed || o is Transform) return;
			GameObject g = o as GameObject;
			List<Component> all = new List<Component>();
			if (g == null) all.Add((Component)o); else eachInTree(g, x => all.AddRange(x.comps));
			foreach (Component c in all) sleep(c, true);
			foreach (Component c in all) if (c.awoken && c is MonoBehaviour) call(c, "OnDestroy");
			foreach (Component c in all) c.destroyed = true;
			if (g == null) { ((Component)o).go.comps.Remove((Component)o); return; }
			if ((object)g.transform.p != null) g.transform.p.children.Remove(g.transform);
			g.transform.p = null;
			eachInTree(g, x => x.destroyed = true);
		}

		/// <summary>Overlapping boxes of different bodies: OnTriggerEnter2D, or OnCollisionEnter2D then Stay, to both sides.</summary>
		static void physics() {
			var all = new List<(Collider2D col, Vector2 lo, Vector2 hi, Rigidbody2D body)>();
			foreach (Component c in components) {
				Collider2D col = c as Collider2D;
				Vector2 lo, hi;
				if (col != null && usable(col)) { col.box(out lo, out hi); all.Add((col, lo, hi, col.body())); }
			}
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < all.Count; i++) {
				for (int j = i + 1; j < all.Count; j++) {
					var p = all[i]; var q = all[j];
					Collider2D a = p.col, b = q.col;
					if ((object)p.body == q.body) continue;
					Vector2 l = new Vector2(Math.Max(p.lo.x, q.lo.x), Math.Max(p.lo.y, q.lo.y));
					Vector2 h = new Vector2(Math.Min(p.hi.x, q.hi.x), Math.Min(p.hi.y, q.hi.y));
					if (l.x >= h.x || l.y >= h.y || !usable(a) || !usable(b)) continue;
					var key = (a, b);
					now.Add(key);
					bool first = !touching.Contains(key);
					if (a.isTrigger || b.isTrigger) {
						// Triggers get only OnTriggerEnter2D on the first overlapping frame, while
						// Unity also sends OnTriggerStay2D and, when they part, OnTriggerExit2D;
						// collisions likewise get no OnCollisionExit2D here.
						if (!first) continue;
						sendPhysics(a, p.body, "OnTriggerEnter2D", b);
						sendPhysics(b, q.body, "OnTriggerEnter2D", a);
					} else {
						// The one contact point is the centre of the overlap box, while Unity
						// computes real contact points.
						Vector2 point = new Vector2((l.x + h.x) / 2, (l.y + h.y) / 2);
						string msg = first ? "OnCollisionEnter2D" : "OnCollisionStay2D";
						sendPhysics(a, p.body, msg, new Collision2D(b, point));
						sendPhysics(b, q.body, msg, new Collision2D(a, point));
					}
				}
			}
			touching = now;
		}

		static bool usable(Collider2D c) { return c._enabled && c.inActiveScene; }

		static void sendPhysics(Collider2D c, Rigidbody2D body, string msg, object arg) {
			sendLive(c.go, msg, arg);
			if ((object)body != null && body.go != c.go) sendLive(body.go, msg, arg);
		}

		static void sendLive(GameObject g, string msg, object arg) {
			if (!g.activeInHierarchy) return;
			foreach (Component c in g.comps.ToArray())
				if (c is MonoBehaviour && ((MonoBehaviour)c).live && !c.destroyed) call(c, msg, arg);
		}
	}
}
