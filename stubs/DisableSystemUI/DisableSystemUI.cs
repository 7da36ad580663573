// Stand-in for the DisableSystemUI Android plugin (hides the navigation bar).
public static class DisableSystemUI {
	public static void DisableNavUI() { }
}
