// The host's part of the engine stand-in: builds each scene from Scenes/NAME.json when it loads,
// starts with Select, runs the frames and takes typed commands, one a line (see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host {
	/// <summary>
	/// Reads commands until input ends or a line is exactly "quit". A failing command prints only
	/// its message, using the inner exception's message when there is one, as with errors thrown
	/// inside a method that "call" invokes, and the loop goes on.
	/// </summary>
	public static void Main() {
		Start();
		for (string line; (line = Console.ReadLine()) != null && line != "quit";) {
			try {
				Console.Write(Run(line));
			} catch (Exception e) {
				Console.WriteLine((e.InnerException ?? e).Message);
			}
		}
		PlayerPrefs.Save();
	}

	public static void Start() {
		// Removing first keeps Build subscribed only once, even if Start runs again.
		SceneManager.sceneLoaded -= Build;
		SceneManager.sceneLoaded += Build;
		SceneManager.LoadScene("Select");
		Engine.Frame();
	}

	// Runs one command, then a frame; returns what it printed.
	public static string Run(string line) {
		var words = line.Split(' ');
		// The object is looked up for any command with a second word, even when that word is a key
		// or a number; a missing name gives null.
		var target = words.Length > 1 ? GameObject.Find(words[1]) : null;
		var output = new StringBuilder();
		switch (words[0]) {
			case "show":
				foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) Show(root, "", output);
				break;
			case "call":
				// Arguments are split at spaces and lose their surrounding quotes.
				output.Append(Call(target, words[2], words.Skip(3).Select(a => a.Trim('"')).ToArray()));
				break;
			case "type":
				target.GetComponent<InputField>().text = string.Join(" ", words.Skip(2));
				break;
			case "slide":
				target.GetComponent<Slider>().value = float.Parse(words[2], CultureInfo.InvariantCulture);
				break;
			case "click":
				foreach (var handler in target.GetComponents<IPointerClickHandler>()) handler.OnPointerClick(new PointerEventData());
				break;
			case "key":
				Engine.Press(Enum.Parse<KeyCode>(words[1]));
				break;
			case "screen":
				Screen.SetResolution(int.Parse(words[1]), int.Parse(words[2]), false);
				break;
			case "wait":
				// Runs N-1 frames about 16 ms apart, and the frame after the switch makes N, so
				// "wait 3" runs three frames and "wait 1" runs one.
				for (int i = 1; i < int.Parse(words[1]); i++) {
					Engine.Frame();
					Thread.Sleep(16);
				}
				break;
			default:
				throw new ArgumentException("Unknown command: " + words[0]);
		}
		Engine.Frame();
		return output.ToString();
	}

	/// <summary>
	/// Runs on each scene load and reads Scenes/NAME.json from beside the executable.
	/// </summary>
	static void Build(Scene scene, LoadSceneMode mode) =>
		Engine.Load(JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Scenes", scene.name + ".json"))));

	// A public method or property accessor of a component, as a scene button would call it.
	static string Call(GameObject target, string name, string[] args) {
		foreach (var c in target.GetComponents<Component>()) {
			// The first component with a public method of that name and argument count wins;
			// arguments are converted with the invariant culture, so "0.5" reads as a number in
			// any locale.
			var method = c.GetType().GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
			if (method == null) continue;
			var parameters = method.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture));
			var result = method.Invoke(c, parameters.ToArray());
			// Void or null results print nothing.
			return result == null ? "" : Convert.ToString(result, CultureInfo.InvariantCulture) + "\n";
		}
		throw new ArgumentException("No method " + name + " on " + target.name);
	}

	static void Show(Transform t, string indent, StringBuilder output) {
		var g = t.gameObject;
		// An inactive object hides its whole subtree.
		if (!g.activeSelf) return;
		// Text wins when an object has both.
		var text = g.GetComponent<Text>()?.text ?? g.GetComponent<InputField>()?.text;
		var slider = g.GetComponent<Slider>();
		output.Append(indent + g.name);
		if (text != null) output.Append(" \"" + text + "\"");
		if (slider != null) output.Append(" " + slider.value.ToString(CultureInfo.InvariantCulture));
		output.AppendLine();
		foreach (Transform child in t) Show(child, indent + "  ", output);
	}
}
