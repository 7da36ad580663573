// Stand-in for the Unity engine (UnityEngine): Debug, Application, PlayerPrefs, Camera, audio, particles, textures.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {
	/// <summary>Writes "[game time] message" lines to standard output.</summary>
	public static class Debug {
		public static void Log(object message) { Console.WriteLine("[" + Time.time.ToString("F2", CultureInfo.InvariantCulture) + "] " + (message ?? "Null")); }
	}

	public static class Application {
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		/// <summary>Sets Engine.quitRequested for the host.</summary>
		public static void Quit() { Engine.quitRequested = true; }
	}

	/// <summary>In memory; Save() writes the file named by Engine.loadPrefs, if any.</summary>
	public static class PlayerPrefs {
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string path;

		public static int GetInt(string key, int defaultValue = 0) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }

		/// <summary>One "key=i:value" or "key=f:value" line per key.</summary>
		public static void Save() {
			if (path == null) return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> e in values)
				sb.Append(e.Key).Append(e.Value is int ? "=i:" : "=f:").Append(Convert.ToString(e.Value, CultureInfo.InvariantCulture)).Append('\n');
			File.WriteAllText(path, sb.ToString());
		}

		internal static void load(string file) {
			values.Clear();
			path = file;
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file)) {
				int eq = line.LastIndexOf('=');
				if (eq < 0 || line.Length < eq + 3) continue;
				string key = line.Substring(0, eq), val = line.Substring(eq + 3);
				if (line[eq + 1] == 'i') values[key] = int.Parse(val, CultureInfo.InvariantCulture);
				else values[key] = float.Parse(val, CultureInfo.InvariantCulture);
			}
		}

		internal static void clear() { values.Clear(); path = null; }
	}

	/// <summary>An orthographic camera looking down z, rotation ignored.</summary>
	public class Camera : Behaviour {
		const float orthographicSize = 5f;

		public static Camera main { get { return (Camera)Engine.components.Find(c => c is Camera && ((Camera)c)._enabled && c.inActiveScene); } }

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Vector3 c = transform.position;
			float h = orthographicSize * 2, w = h * Screen.width / Screen.height;
			return new Vector3(c.x + (p.x / Screen.width - 0.5f) * w, c.y + (p.y / Screen.height - 0.5f) * h, c.z + p.z);
		}
	}

	public class AudioClip : Object { }

	/// <summary>Silent; keeps what plays so a test can see it.</summary>
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float pitch = 1f;
		public bool loop;
		[NonSerialized] bool playing;

		/// <summary>From Play until Stop, while enabled on an active object.</summary>
		public bool isPlaying { get { return playing && _enabled && go.activeInHierarchy; } }
		public void Play() { playing = _enabled && go.activeInHierarchy; }
		public void Stop() { playing = false; }
	}

	public class ParticleSystem : Component {
		public bool enableEmission = true;
		[NonSerialized] bool playing;
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	public class Texture2D : Object { }
}
