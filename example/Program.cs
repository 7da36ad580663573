// The console host's entry point: the game's start.
using System;

/// <summary>Runs the game on the prefs file (first argument, default prefs.txt) and the commands on standard input; echoes piped ones.</summary>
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
