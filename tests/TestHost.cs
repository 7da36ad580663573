// Shared by the test files: the host's game on a temporary prefs file, with its output captured.
using System;
using System.IO;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the host's game on a new temporary prefs file with Console output captured; run() returns
/// what its commands printed. Dispose puts the console back and deletes the file.
/// </summary>
public class TestHost : IDisposable {
	public readonly Host host = new Host();
	public readonly string prefs = Path.GetTempFileName();
	readonly StringWriter log = new StringWriter();
	readonly TextWriter console = Console.Out;

	public TestHost() {
		File.Delete(prefs);
		Console.SetOut(log);
		host.start(prefs);
	}

	/// <summary>Runs the commands; returns the lines they printed (log and screen).</summary>
	public string run(params string[] commands) {
		int from = log.GetStringBuilder().Length;
		foreach (string c in commands) host.run(c);
		return log.ToString().Substring(from);
	}

	/// <summary>Saves the prefs and starts the game again on them, as a second run.</summary>
	public void restart() {
		host.save();
		host.start(prefs);
	}

	public GameState state { get { return host.state; } }
	public GameEngine engine { get { return host.engine; } }
	/// <summary>Everything printed since the start.</summary>
	public string output { get { return log.ToString(); } }

	public void Dispose() {
		Console.SetOut(console);
		File.Delete(prefs);
	}
}
