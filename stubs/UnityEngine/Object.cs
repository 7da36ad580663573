// Stand-in for the Unity engine (UnityEngine): Object, Component, Behaviour, MonoBehaviour and coroutines.
using System;
using System.Collections;

namespace UnityEngine {
	/// <summary>A destroyed object compares equal to null.</summary>
	public class Object {
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string _name = "";

		public string name {
			get { Component c = this as Component; return c != null ? c.go.name : _name; }
			set { Component c = this as Component; if (c != null) c.go.name = value; else _name = value; }
		}

		static bool alive(Object o) { return (object)o != null && !o.destroyed; }
		public static bool operator ==(Object a, Object b) {
			bool la = alive(a), lb = alive(b);
			return la && lb ? ReferenceEquals(a, b) : la == lb;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>
		/// Only a GameObject can be cloned here; any other Object fails the cast with
		/// InvalidCastException, while Unity also clones a component together with its game object.
		/// </summary>
		public static Object Instantiate(Object original) { return Engine.instantiate((GameObject)original); }
		public static void Destroy(Object obj, float t = 0f) { Engine.destroyLater(obj, t); }
		public static T[] FindObjectsOfType<T>() where T : Object {
			return Engine.components.FindAll(c => c is T && c.inActiveScene).ConvertAll(c => (T)(object)c).ToArray();
		}
	}

	public class Component : Object {
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken, started;
		internal bool inActiveScene { get { return !destroyed && go.activeInHierarchy && go.inScene; } }
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public AudioSource audio { get { return go.GetComponent<AudioSource>(); } }
		public T GetComponent<T>() where T : class { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : class { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : class { return go.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component {
		internal bool _enabled = true;
		/// <summary>True while OnEnable has been delivered and OnDisable has not.</summary>
		[NonSerialized] internal bool live;
		public bool enabled { get { return _enabled; } set { Engine.setEnabled(this, value); } }
	}

	public class MonoBehaviour : Behaviour {
		/// <summary>Runs the routine to its first yield now; it goes on after each frame's Update.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!go.activeInHierarchy) {
				Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			Engine.routines.Add(c);
			c.advance();
			return c;
		}

		public void StopAllCoroutines() {
			foreach (Coroutine r in Engine.routines) if (r.owner == this) r.done = true;
		}
	}

	public sealed class Coroutine {
		internal MonoBehaviour owner;
		IEnumerator e;
		internal bool done;
		internal int frame;
		internal double wakeAt = -1;

		internal Coroutine(MonoBehaviour owner, IEnumerator e) { this.owner = owner; this.e = e; }

		internal bool ready() {
			return !done && frame < Engine.frame && Engine.now >= wakeAt - 1e-6;
		}

		/// <summary>Runs to the next yield: null waits a frame, WaitForSeconds waits game time.</summary>
		internal void advance() {
			bool more = false;
			try { more = e.MoveNext(); }
			catch (Exception ex) { Engine.logException(ex); }
			done = !more;
			frame = Engine.frame;
			// Any yielded value other than WaitForSeconds resumes next frame here, whereas Unity
			// makes a routine that yields a Coroutine wait until that routine finishes.
			WaitForSeconds w = more ? e.Current as WaitForSeconds : null;
			wakeAt = w != null ? Engine.now + w.seconds : -1;
		}
	}

	public sealed class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
