// Stand-in for the Unity engine (UnityEngine): the player loop and the host-only API (scene build, prefabs, frames, input).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
#pragma warning disable SYSLIB0050 // IsNotSerialized and IsSerializable tell what Unity would serialize

namespace UnityEngine {
	/// <summary>
	/// Host-only: what the Unity player does. Build the scene and the prefabs between beginScene()
	/// and endScene() (Awake/OnEnable wait for endScene, so public fields can be set after
	/// AddComponent); makePrefab(root) takes a hierarchy out of the scene. step() runs one frame.
	/// </summary>
	public static class Engine {
		/// <summary>Game seconds per frame at timeScale 1.</summary>
		public static float frameStep = 0.02f;
		/// <summary>Set by Application.Quit.</summary>
		public static bool quitRequested;
		/// <summary>Exceptions thrown by the game's messages and coroutines, logged and counted.</summary>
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

		/// <summary>Runs Awake and OnEnable on the scene's active objects, in creation order.</summary>
		public static void endScene() {
			building = false;
			foreach (Component c in components.ToArray())
				if (!c.destroyed && c.go.inScene && c.go.activeInHierarchy) wake(c);
		}

		/// <summary>The hierarchy under root becomes a prefab: no messages, not found, no physics.</summary>
		public static void makePrefab(GameObject root) { root.prefab = true; }

		/// <summary>Unloads the scene (OnDisable, OnDestroy), then clears time, input, prefs and the random seed (0).</summary>
		public static void reset() {
			foreach (GameObject g in objects.ToArray()) if (!g.destroyed && (object)g.transform.p == null) destroyNow(g);
			foreach (GameObject g in objects) g.destroyed = true;
			foreach (Component c in components) c.destroyed = true;
			objects.Clear(); components.Clear(); routines.Clear(); doomed.Clear(); touching.Clear();
			building = false; quitRequested = false; errors = 0;
			frame = 0; now = 0; Time.timeScale = 1f;
			Input.clear(); Screen.width = 1280; Screen.height = 720;
			PlayerPrefs.clear();
			Random.seed = 0;
		}

		/// <summary>
		/// One frame: time, pending Awake/OnEnable, Start, Update, coroutines, the destroys due,
		/// physics messages, the destroys they asked for, then the one-frame input flags are cleared.
		/// </summary>
		public static void step() {
			frame++;
			Time.deltaTime = frameStep * Time.timeScale;
			now += Time.deltaTime;
			if (building) endScene();
			for (bool again = true; again; ) {
				again = false;
				foreach (Component c in components.ToArray()) {
					MonoBehaviour m = c as MonoBehaviour;
					if (m != null && m.live && !m.started && !m.destroyed) { m.started = again = true; call(m, "Start", null, false); }
				}
			}
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && ((MonoBehaviour)c).live && c.started && !c.destroyed) call(c, "Update", null, false);
			foreach (Coroutine r in routines.ToArray())
				if (r.ready()) r.advance();
			routines.RemoveAll(r => r.done);
			destroyDue();
			physics();
			destroyDue();
			objects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
			Input.endFrame();
		}

		/// <summary>Destroys what is due; before physics too, as Unity's physics never meets what this frame destroyed.</summary>
		static void destroyDue() {
			for (bool any = true; any; ) {
				any = false;
				foreach (KeyValuePair<Object, double> d in doomed.ToArray())
					if (d.Value <= now + 1e-6) { doomed.Remove(d); destroyNow(d.Key); any = true; }
			}
		}

		public static void setKey(KeyCode key, bool down) { Input.set(Input.keys, key, down); }
		/// <summary>Mouse button 0, 1 or 2.</summary>
		public static void setMouseButton(int button, bool down) { Input.set(Input.buttons, button, down); }
		public static void setMousePosition(Vector3 screenPoint) { Input.mousePosition = screenPoint; }
		/// <summary>Adds or replaces a touch; after a frame Began/Moved become Stationary and Ended ones go.</summary>
		public static void setTouch(int fingerId, Vector2 position, TouchPhase phase) { Input.setTouch(new Touch(fingerId, position, phase)); }
		/// <summary>Loads PlayerPrefs from the file (if it exists); PlayerPrefs.Save() writes it.</summary>
		public static void loadPrefs(string path) { PlayerPrefs.load(path); }

		// ---- objects and messages ----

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

		/// <summary>Awake once, then OnEnable if enabled, for a component of an active scene object.</summary>
		internal static void wake(Component c) {
			if (c.destroyed || !c.go.activeInHierarchy) return;
			if (!c.awoken) { c.awoken = true; call(c, "Awake", null, false); }
			Behaviour b = c as Behaviour;
			if (b != null && b._enabled && !b.live && !b.destroyed && c.go.activeInHierarchy) { b.live = true; call(c, "OnEnable", null, false); }
		}

		/// <summary>OnDisable; coroutines stop too unless only the component is disabled.</summary>
		static void sleep(Component c, bool stopRoutines) {
			Behaviour b = c as Behaviour;
			if (b != null && b.live) { b.live = false; call(c, "OnDisable", null, false); }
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
			if (!b.awoken || building || b.destroyed || (object)b.go == null || !b.go.activeInHierarchy || !b.go.inScene) return;
			if (v) wake(b); else sleep(b, false);
		}

		/// <summary>Calls a message method by name (public or not, up the class chain); false if none.</summary>
		internal static bool call(Component c, string name, object arg, bool hasArg) {
			var m = find(c.GetType(), name, hasArg);
			if (m.Item1 == null) return false;
			try {
				IEnumerator e = m.Item1.Invoke(c, m.Item2 == 0 ? null : new object[] { arg }) as IEnumerator;
				if (e != null) ((MonoBehaviour)c).StartCoroutine(e);
			}
			catch (TargetInvocationException ex) { logException(ex.InnerException); }
			return true;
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
			Debug.LogError(string.Join("\n", Array.FindAll(ex.ToString().Split('\n'), l => !l.Contains("System.Reflection") && !l.Contains("InvokeStub"))));
		}

		// ---- Instantiate and Destroy ----

		internal static Object instantiate(Object original, bool place, Vector3 pos, Quaternion rot) {
			GameObject src = original as GameObject ?? ((Component)original).go;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = cloneTree(src, null, map);
			copy.name = src.name + "(Clone)";
			copy.transform.lp = place ? pos : src.transform.position;
			copy.transform.lr = place ? rot : src.transform.rotation;
			foreach (KeyValuePair<Object, Object> e in map)
				if (e.Key is Component) copyFields(e.Key, e.Value, e.Key.GetType(), map);
			if (!building && copy.activeInHierarchy) hierarchyChanged(copy, false, true);
			return map[original];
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

		/// <summary>
		/// Copies what Unity serializes: public (or engine-side) fields that are not NonSerialized,
		/// readonly or delegates; references into the copied hierarchy point at the copies.
		/// </summary>
		static void copyFields(object from, object to, Type type, Dictionary<Object, Object> map) {
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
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
			if (t.IsSerializable && t.Assembly != typeof(object).Assembly) {
				object n = RuntimeHelpers.GetUninitializedObject(t);
				for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
					foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsNotSerialized) f.SetValue(n, copyValue(f.GetValue(v), map));
				return n;
			}
			return v;
		}

		internal static void destroyLater(Object o, float t) {
			if ((object)o != null) doomed.Add(new KeyValuePair<Object, double>(o, now + t));
		}

		/// <summary>OnDisable, then OnDestroy on what had woken; a GameObject takes its children along.</summary>
		static void destroyNow(Object o) {
			if (o.destroyed || o is Transform) return;
			GameObject g = o as GameObject;
			if (g == null) {
				Component c = (Component)o;
				sleep(c, true);
				if (c.awoken && c is MonoBehaviour) call(c, "OnDestroy", null, false);
				c.go.comps.Remove(c);
				c.destroyed = true;
				return;
			}
			List<Component> all = new List<Component>();
			eachInTree(g, x => all.AddRange(x.comps));
			foreach (Component c in all) sleep(c, true);
			foreach (Component c in all) if (c.awoken && c is MonoBehaviour) call(c, "OnDestroy", null, false);
			if ((object)g.transform.p != null) g.transform.p.children.Remove(g.transform);
			g.transform.p = null;
			eachInTree(g, x => x.destroyed = true);
			foreach (Component c in all) c.destroyed = true;
		}

		// ---- 2D physics ----

		/// <summary>
		/// Overlapping enabled boxes of active scene objects, one side with a Rigidbody2D on it or
		/// above it (not the same body): OnTriggerEnter2D on the first frame if either is a trigger,
		/// else OnCollisionEnter2D then OnCollisionStay2D, to each side's object and its body's object.
		/// </summary>
		static void physics() {
			List<Collider2D> cols = new List<Collider2D>();
			List<Vector2> lo = new List<Vector2>(), hi = new List<Vector2>();
			List<Rigidbody2D> bodies = new List<Rigidbody2D>();
			foreach (Component c in components) {
				Collider2D col = c as Collider2D;
				Vector2 a, b;
				if (col == null || !usable(col) || !col.box(out a, out b)) continue;
				cols.Add(col); lo.Add(a); hi.Add(b); bodies.Add(col.body());
			}
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < cols.Count; i++) {
				for (int j = i + 1; j < cols.Count; j++) {
					Collider2D a = cols[i], b = cols[j];
					if ((object)bodies[i] == bodies[j]) continue;
					Vector2 l = new Vector2(Math.Max(lo[i].x, lo[j].x), Math.Max(lo[i].y, lo[j].y));
					Vector2 h = new Vector2(Math.Min(hi[i].x, hi[j].x), Math.Min(hi[i].y, hi[j].y));
					if (l.x >= h.x || l.y >= h.y || !usable(a) || !usable(b)) continue;
					var key = (a, b);
					now.Add(key);
					bool first = !touching.Contains(key);
					if (a.isTrigger || b.isTrigger) {
						if (!first) continue;
						sendPhysics(a, bodies[i], "OnTriggerEnter2D", b);
						sendPhysics(b, bodies[j], "OnTriggerEnter2D", a);
					} else {
						Vector2 point = (l + h) * 0.5f;
						string msg = first ? "OnCollisionEnter2D" : "OnCollisionStay2D";
						sendPhysics(a, bodies[i], msg, new Collision2D(b, point));
						sendPhysics(b, bodies[j], msg, new Collision2D(a, point));
					}
				}
			}
			touching = now;
		}

		static bool usable(Collider2D c) { return !c.destroyed && c._enabled && c.go.activeInHierarchy && c.go.inScene; }

		static void sendPhysics(Collider2D c, Rigidbody2D body, string msg, object arg) {
			sendLive(c.go, msg, arg);
			if ((object)body != null && body.go != c.go) sendLive(body.go, msg, arg);
		}

		static void sendLive(GameObject g, string msg, object arg) {
			if (!g.activeInHierarchy) return;
			foreach (Component c in g.comps.ToArray())
				if (c is MonoBehaviour && ((MonoBehaviour)c).live && !c.destroyed) call(c, msg, arg, true);
		}
	}
}
