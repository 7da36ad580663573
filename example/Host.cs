// The host: runs the scene frame by frame and turns typed commands into input, as the Unity player does.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using UnityEngine;

/// <summary>Starts the game and runs the typed commands (see README).</summary>
public class Host {
	/// <summary>
	/// Used for all parsing and formatting, so numbers read and print with '.' as the decimal
	/// separator on any machine.
	/// </summary>
	static readonly CultureInfo inv = CultureInfo.InvariantCulture;
	/// <summary>
	/// Reads Console.Out on every use, so output always goes to the current console writer.
	/// </summary>
	static TextWriter w { get { return Console.Out; } }

	/// <summary>A fresh engine, prefs loaded from prefsPath, the scene built, its first frame run.</summary>
	public void start(string prefsPath) {
		Engine.reset();
		Gametel.Clear();
		Everyplay.Clear();
		GameEngine.adsCounter = 0;
		Engine.loadPrefs(prefsPath);
		Engine.beginScene();
		Scene.build();
		Engine.endScene();
		// This runs after endScene, because the panels must wake with the scene before they are
		// dismissed.
		Scene.dismissPanels();
		frame();
	}

	public void frame() {
		Engine.step();
		Gametel.EndFrame();
	}

	public void save() { PlayerPrefs.Save(); }

	public GameEngine engine { get { return GameEngine.getInstance(); } }

	/// <summary>
	/// currentState is read by field name through get.
	/// </summary>
	public GameState state { get { return (GameState)get(engine, "currentState"); } }

	/// <summary>A field of o by name, public or not.</summary>
	public static object get(object o, string field) {
		// Walks up the base types because GetField with NonPublic does not return private fields
		// declared on a base class.
		for (Type t = o.GetType(); t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) return f.GetValue(o);
		}
		// run catches this and prints it as an error line.
		throw new ArgumentException("no field " + field);
	}

	/// <summary>Runs one command line; false once the game ends (quit, or Application.Quit).</summary>
	public bool run(string line) {
		// Null separators split on any whitespace. A blank line yields no tokens and only checks
		// for quit.
		string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		// A first token starting with '#' marks the line as a comment, even when the line begins
		// with spaces.
		if (a.Length > 0 && !a[0].StartsWith("#")) {
			try {
				if (!exec(a)) return false;
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException) {
				w.WriteLine("error: " + e.Message);
			}
		}
		return !Engine.quitRequested;
	}

	bool exec(string[] a) {
		switch (a[0]) {
		case "wait":
			args(a, 1, "wait SECONDS");
			// Frames run = seconds / frameStep, rounded. For example, with a step of 0.05, "wait
			// 1" runs 20 frames. A wait shorter than half a step, or a negative one, runs none.
			// The loop stops early once quit is requested.
			for (int n = (int)Math.Round(num(a[1]) / Engine.frameStep); n > 0 && !Engine.quitRequested; n--) frame();
			return true;
		case "press": case "release":
			args(a, 1, a[0] + " KEY");
			KeyCode key;
			// TryParse also accepts numbers such as "9999" that name no key, and IsDefined rejects
			// them. Names are matched without regard to case.
			if (!Enum.TryParse(a[1], true, out key) || !Enum.IsDefined(typeof(KeyCode), key)) throw new FormatException("unknown key " + a[1]);
			Engine.setKey(key, a[0] == "press");
			break;
		case "mousedown":
			args(a, 2, "mousedown X Y");
			Engine.setMousePosition(new Vector3(num(a[1]), num(a[2]), 0));
			Engine.setMouseButton(0, true);
			break;
		case "mouseup":
			// mouseup, invite and leave check no argument count, so extra tokens are ignored.
			Engine.setMouseButton(0, false);
			break;
		case "gametel":
			args(a, 2, "gametel N down|up");
			if (a[2] != "down" && a[2] != "up") throw new FormatException("usage: gametel N down|up");
			Gametel.SetButton(int.Parse(a[1], inv), a[2] == "down");
			break;
		case "click":
			args(a, 2, "click OBJECT METHOD");
			click(a[1], a[2]);
			break;
		case "level":
			args(a, 1, "level N");
			level(int.Parse(a[1], inv));
			break;
		case "receive":
			args(a, 1, "receive HEX");
			// Convert.FromHexString throws FormatException on odd-length or non-hex text, which
			// run reports.
			PlayGamesPlatform.Instance.RealTime.receive(Convert.FromHexString(a[1]));
			break;
		case "invite":
			PlayGamesPlatform.Instance.RealTime.invite();
			break;
		case "leave":
			PlayGamesPlatform.Instance.RealTime.opponentLeaves();
			break;
		case "screen":
			// screen and show return before the frame at the end, so inspecting the game never
			// advances time.
			screen();
			return true;
		case "show":
			args(a, 1, "show NAME");
			show(a[1]);
			return true;
		case "quit":
			return false;
		default:
			throw new FormatException("unknown command " + a[0]);
		}
		// Every input command is followed by exactly one frame, so its effect is visible to the
		// next command.
		frame();
		return true;
	}

	static void args(string[] a, int n, string usage) {
		// The count must match exactly, so extra tokens are an error too.
		if (a.Length != n + 1) throw new FormatException("usage: " + usage);
	}

	/// <summary>
	/// NumberStyles.Float accepts a sign, a decimal point and an exponent, but no thousands
	/// separators.
	/// </summary>
	static float num(string s) { return float.Parse(s, NumberStyles.Float, inv); }

	/// <summary>Calls the public method without arguments on the active object's scripts.</summary>
	void click(string name, string method) {
		GameObject g = GameObject.Find(name);
		if (g == null) throw new ArgumentException("no active object " + name);
		bool found = false;
		// The filter keeps only scripts on the named object itself, not on its children.
		foreach (MonoBehaviour m in g.GetComponentsInChildren<MonoBehaviour>().Where(m => m.gameObject == g)) {
			// Finds only public methods that take no parameters, including inherited ones.
			MethodInfo mi = m.GetType().GetMethod(method, Type.EmptyTypes);
			if (mi == null) continue;
			found = true;
			try {
				// Every script with the method is called, not just the first.
				mi.Invoke(m, null);
			}
			catch (TargetInvocationException e) {
				Engine.errors++;
				w.WriteLine("error: " + e.InnerException);
			}
		}
		if (!found) throw new ArgumentException(name + " has no method " + method + "()");
	}

	/// <summary>Presses the button of level n (1 for the first) on the shown level map.</summary>
	void level(int n) {
		foreach (SelectLevelButton b in engine.levelsSelectHandler.GetComponentsInChildren<SelectLevelButton>()) {
			// buttonId is zero-based, so "level 1" presses the button with id 0.
			if (b.buttonId == n - 1) {
				b.button.Press();
				return;
			}
		}
		throw new ArgumentException("no level " + n + " on screen");
	}

	/// <summary>Prints the state, money, top shown panels with their labels, menu chopper, music, last clip, choppers.</summary>
	void screen() {
		w.WriteLine(string.Format(inv, "[{0:F2}] {1}, money ${2}", Time.time, state, GameManager.getGameManager().getCurrentMoney()));
		// Only outermost panels are printed. A nested panel's labels appear in its outer panel's
		// list through GetComponentsInChildren.
		foreach (UIPanel p in UnityEngine.Object.FindObjectsOfType<UIPanel>().Where(p => top(p))) {
			w.WriteLine("  " + p.name + ": " + string.Join(", ", p.GetComponentsInChildren<SpriteText>().Where(t => t.Text != "").Select(
				t => t.Text == t.name ? t.name : t.name + " \"" + t.Text.Replace("\n", " ") + "\"")));
		}
		GameObject menu = (GameObject)get(engine, "menuChopper");
		if (menu != null && menu.activeInHierarchy) w.WriteLine("  menu chopper " + menu.name + " " + pos(menu.transform));
		// Music is the GUI controller's AudioSource, and the last sound is the engine's.
		AudioSource music = engine.guiController.audio, sound = engine.audio;
		w.WriteLine("  music " + (music.isPlaying ? music.clip.name : "stopped") + ", last sound " + (sound.isPlaying ? sound.clip.name : "none"));
		foreach (Chopper c in UnityEngine.Object.FindObjectsOfType<Chopper>()) w.WriteLine("  chopper " + c.name + " " + pos(c.transform) + " " + c.getCurrentState() + ((bool)get(c, "isAIMoved") ? " ghost" : ""));
	}

	static bool top(UIPanel p) {
		// Starts at the parent, so a panel's own UIPanel does not count against it.
		for (Transform t = p.transform.parent; t != null; t = t.parent) if (t.GetComponent<UIPanel>() != null) return false;
		return true;
	}

	static string pos(Transform t) { return string.Format(inv, "({0:F2}, {1:F2})", t.position.x, t.position.y); }

	void show(string name) {
		Transform[] found = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name).ToArray();
		if (found.Length == 0) w.WriteLine("  " + name + " not shown");
		foreach (Transform t in found) {
			PackedSprite s = t.GetComponent<PackedSprite>();
			// Enumerating a Transform yields its direct children. Only those whose own activeSelf
			// is false are listed.
			string hidden = string.Join(" ", t.Cast<Transform>().Where(c => !c.gameObject.activeSelf).Select(c => c.name));
			// Positions and rotation are world values, and scale is local. Tint is printed only
			// when the object has a PackedSprite.
			w.WriteLine(string.Format(inv, "  {0} ({1:F2}, {2:F2}, {3:F2}) rot {4:F0} scale ({5:F2}, {6:F2}){7}{8}", name, t.position.x, t.position.y,
				t.position.z, t.eulerAngles.z, t.localScale.x, t.localScale.y, s == null ? "" : string.Format(inv, " tint ({0}, {1}, {2})", s.color.r, s.color.g, s.color.b),
				hidden == "" ? "" : ", hidden: " + hidden));
		}
	}
}
