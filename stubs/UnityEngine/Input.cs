// Stand-in for the Unity engine (UnityEngine): Input (state the host sets between frames), Touch, KeyCode, Time and Screen.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>Keys, mouse and touches as Engine's setters left them; Down/Up hold for one frame.</summary>
	public static class Input {
		internal class State<T> { internal HashSet<T> held = new HashSet<T>(), down = new HashSet<T>(), up = new HashSet<T>(); }
		internal static State<KeyCode> keys = new State<KeyCode>();
		internal static State<int> buttons = new State<int>();
		static List<Touch> touchList = new List<Touch>();

		public static bool GetKey(KeyCode key) { return keys.held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keys.up.Contains(key); }
		public static bool GetMouseButton(int button) { return buttons.held.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return buttons.down.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return buttons.up.Contains(button); }
		public static Vector3 mousePosition { get; internal set; }
		public static bool multiTouchEnabled { get; set; }
		public static int touchCount { get { return touchList.Count; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }

		internal static void set<T>(State<T> s, T k, bool down) {
			if (down && s.held.Add(k)) s.down.Add(k);
			if (!down && s.held.Remove(k)) s.up.Add(k);
		}

		internal static void setTouch(Touch t) {
			int i = touchList.FindIndex(x => x.fingerId == t.fingerId);
			if (i < 0) touchList.Add(t); else touchList[i] = t;
		}

		internal static void endFrame() {
			keys.down.Clear(); keys.up.Clear(); buttons.down.Clear(); buttons.up.Clear();
			touchList.RemoveAll(t => t.phase == TouchPhase.Ended);
			for (int i = 0; i < touchList.Count; i++)
				touchList[i] = new Touch(touchList[i].fingerId, touchList[i].position, TouchPhase.Stationary);
		}

		internal static void clear() {
			keys = new State<KeyCode>(); buttons = new State<int>(); touchList.Clear();
			mousePosition = Vector3.zero; multiTouchEnabled = false;
		}
	}

	public struct Touch {
		public int fingerId { get; }
		public Vector2 position { get; }
		public TouchPhase phase { get; }
		internal Touch(int fingerId, Vector2 position, TouchPhase phase) { this.fingerId = fingerId; this.position = position; this.phase = phase; }
	}

	/// <summary>
	/// Unity's TouchPhase also has Canceled; this stub has only these four phases.
	/// </summary>
	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public enum KeyCode { None, Escape, Space, A, D, H, J, K, L, P, RightArrow, LeftArrow }

	public static class Time {
		public static float time { get { return (float)Engine.now; } }
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 1280 by 720 here, whereas Unity reports the real screen or window size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}
}
