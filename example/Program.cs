// The console host's entry point: the game's start.
using System;

/// <summary>
/// Loads the prefs file (first argument, default prefs.txt in the current folder), builds the scene and
/// runs the commands read from standard input, one a line, until quit, the end of input or
/// Application.Quit; then saves the prefs. Piped commands are echoed as "> command".
/// </summary>
public static class Program {
	public static void Main(string[] args) {
		Host host = new Host();
		host.start(args.Length > 0 ? args[0] : "prefs.txt");
		for (string line; (line = Console.ReadLine()) != null; ) {
			if (Console.IsInputRedirected && line.Trim() != "") Console.WriteLine("> " + line.Trim());
			if (!host.run(line)) break;
		}
		host.save();
	}
}
