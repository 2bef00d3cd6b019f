// Shared by the tests: frames until a condition, the relay on a free port, and a second player in
// another host process driven through its standard input.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play {
	/// <summary>
	/// Runs frames roughly every 15 ms until done holds and fails after 20 seconds. A given other
	/// player is sent wait 1 each round, so its process keeps stepping too.
	/// </summary>
	public static void Until(Func<bool> done, Child other = null) {
		var end = DateTime.Now.AddSeconds(20);
		while (!done()) {
			Assert.True(DateTime.Now < end, "timed out");
			other?.Send("wait 1");
			Engine.Frame();
			Thread.Sleep(15);
		}
	}

	public static int StartRelay() {
		// Port 0 asks the system for a free port, which is read back and put in PHOTON_PORT for
		// hosts started later, child processes included.
		var port = ((IPEndPoint)Relay.Start(0).LocalEndpoint).Port;
		Environment.SetEnvironmentVariable("PHOTON_PORT", port.ToString());
		return port;
	}

	public static string Text(string name) => GameObject.Find(name)?.GetComponent<Text>().text;

	public static string TempPrefs() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
}

class Child : IDisposable {
	readonly Process process;
	readonly StringBuilder output = new StringBuilder();

	public Child(string prefs, params string[] commands) {
		// The built game, example.dll, runs as a second host whose PLAYERPREFS_FILE keeps its
		// saved settings apart.
		var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll")) {
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
		};
		info.Environment["PLAYERPREFS_FILE"] = prefs;
		process = Process.Start(info);
		// Output lines arrive on another thread, hence the lock shared with Shows.
		process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
		process.BeginOutputReadLine();
		foreach (var command in commands) Send(command);
	}

	public void Send(string command) => process.StandardInput.WriteLine(command);

	public bool Shows(string text) {
		lock (output) return output.ToString().Contains(text);
	}

	public void Dispose() {
		Send("quit");
		process.WaitForExit();
	}
}
