// Stand-in for the Gametel Bluetooth gamepad plugin: button state set by the host.
using System.Collections.Generic;

public static class Gametel {
	static readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();

	public static bool GetKey(int button) { return held.Contains(button); }
	public static bool GetKeyDown(int button) { return down.Contains(button); }
	public static bool GetKeyUp(int button) { return up.Contains(button); }

	/// <summary>Host only, between frames.</summary>
	public static void SetButton(int button, bool pressed) {
		if (pressed ? held.Add(button) : held.Remove(button)) (pressed ? down : up).Add(button);
	}

	/// <summary>Host only, after each frame.</summary>
	public static void EndFrame() { down.Clear(); up.Clear(); }

	/// <summary>Host only: every button released.</summary>
	public static void Clear() { held.Clear(); EndFrame(); }
}
