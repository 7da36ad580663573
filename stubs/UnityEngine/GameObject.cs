// Stand-in for the Unity engine (UnityEngine): GameObject, its components, activation.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal List<Component> comps = new List<Component>();
		internal bool self = true, prefab;
		Transform t;

		public GameObject(string name) {
			this.name = name;
			Engine.objects.Add(this);
			t = new Transform();
			Engine.attach(this, t);
		}

		public Transform transform { get { return t; } }
		/// <summary>
		/// Any string is accepted here, while Unity throws when the tag is not defined in the
		/// project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return self && ((object)t.p == null || t.p.go.activeInHierarchy); } }
		public void SetActive(bool value) {
			if (self == value) return;
			bool was = activeInHierarchy;
			self = value;
			Engine.hierarchyChanged(this, was, inScene);
		}

		/// <summary>False for prefabs (Engine.makePrefab) and destroyed objects.</summary>
		internal bool inScene {
			get { Transform r = t; while ((object)r.p != null) r = r.p; return !r.go.prefab && !destroyed; }
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		/// <summary>Public array, List and string fields left null are filled with empty ones.</summary>
		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			Engine.attach(this, c);
			Engine.fillDefaults(c);
			if (!Engine.building && inScene && activeInHierarchy) Engine.wake(c);
			return c;
		}

		public T GetComponent<T>() where T : class { return comps.Find(c => c is T) as T; }
		public T GetComponentInChildren<T>() where T : class {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : class {
			List<T> list = new List<T>();
			collect(list);
			return list.ToArray();
		}
		void collect<T>(List<T> list) where T : class {
			if (!activeInHierarchy) return;
			foreach (Component c in comps) { T r = c as T; if (r != null) list.Add(r); }
			foreach (Transform ch in t.children) ch.go.collect(list);
		}

		/// <summary>
		/// Matches the whole name only, while Unity also accepts a path of parent and child names
		/// joined by a slash.
		/// </summary>
		public static GameObject Find(string name) { return Engine.objects.Find(g => g.name == name && g.activeInHierarchy && g.inScene); }
	}
}
