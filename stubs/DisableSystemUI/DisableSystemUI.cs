// Stand-in for the DisableSystemUI Android plugin (hides the navigation bar).
public static class DisableSystemUI {
	// No navigation bar on the console: nothing to hide.
	public static void DisableNavUI() { }
}
