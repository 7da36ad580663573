using System;
using System.IO;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The host's game on a new temporary prefs file, with Console output captured; no script may throw.</summary>
public class TestHost : IDisposable {
	public static readonly string[] toLevel1 = { "click GameEngine handleMainMenuTap", "wait 1", "press Space", "release Space", "wait 1" };
	public readonly Host host = new Host();
	readonly string prefs = Path.GetTempFileName();
	readonly StringWriter log = new StringWriter();
	readonly TextWriter console = Console.Out;

	public TestHost() {
		File.Delete(prefs);
		Console.SetOut(log);
		host.start(prefs);
	}

	/// <summary>Returns what the game printed while a ran.</summary>
	public string during(Action a) {
		int from = log.GetStringBuilder().Length;
		a();
		return log.ToString().Substring(from);
	}

	/// <summary>Runs the host's commands; returns what they printed.</summary>
	public string run(params string[] commands) {
		return during(() => { foreach (string c in commands) host.run(c); });
	}

	/// <summary>Saves the prefs and starts the game again on them, as a second run.</summary>
	public void restart() {
		Assert.Equal(0, UnityEngine.Engine.errors);
		host.save();
		host.start(prefs);
	}

	public GameState state { get { return host.state; } }
	public GameEngine engine { get { return host.engine; } }

	public void Dispose() {
		Console.SetOut(console);
		File.Delete(prefs);
		Assert.Equal(0, UnityEngine.Engine.errors);
	}
}
