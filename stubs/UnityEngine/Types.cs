// Stand-in for the Unity engine: the plain types, settings and attributes that the game uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine;

public static class Application {
	internal static Assembly game => Assembly.Load("Game");

	// The game's build version, from the Version in src/Game.csproj.
	public static string version => game.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
}

public static class Time {
	public static float deltaTime { get; internal set; }
}

public static class Screen {
	/// <summary>
	/// Starts at a fixed 1280 by 720, rather than the real window size that Unity reports.
	/// </summary>
	public static int width { get; private set; } = 1280;
	public static int height { get; private set; } = 720;

	/// <summary>
	/// The fullscreen argument is ignored here, whereas Unity switches the window mode; only the
	/// two sizes are stored.
	/// </summary>
	public static void SetResolution(int width, int height, bool fullscreen) => (Screen.width, Screen.height) = (width, height);
}

public enum KeyCode { Escape = 27 }

public static class Input {
	internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), next = new HashSet<KeyCode>();

	public static bool GetKeyDown(KeyCode key) => down.Contains(key);
}

public static class Debug {
	public static void Log(object message) => Console.WriteLine(message);
	public static void LogError(object message) => Console.Error.WriteLine(message);
}

public static class Mathf {
	public static float Abs(float f) => Math.Abs(f);
	public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
	public static float Clamp01(float value) => Clamp(value, 0, 1);
	public static float Log(float f, float p) => MathF.Log(f, p);
	public static float MoveTowards(float current, float target, float maxDelta) =>
		Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
	public static float Pow(float f, float p) => MathF.Pow(f, p);
	public static int RoundToInt(float f) => (int)Math.Round(f);
}

public static class Random {
	static readonly System.Random random = new System.Random();

	public static int Range(int min, int max) => random.Next(min, max);
}

public struct Vector3 {
	public float x, y, z;

	public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

	public static Vector3 forward => new Vector3(0, 0, 1);
	public static Vector3 zero => new Vector3();

	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
}

public struct Quaternion {
	public static Quaternion identity => new Quaternion();
}

public struct Color {
	public float r, g, b, a;

	public Color(float r, float g, float b, float a = 1) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

	public static Color white => new Color(1, 1, 1);
	public static Color yellow => new Color(1, 0.92f, 0.016f);
}

public class Canvas : Component { }

public class CanvasGroup : Component {
	public float alpha = 1;
}

// Kept in a JSON file; PLAYERPREFS_FILE moves it, so that tests and a second player keep their own.
public static class PlayerPrefs {
	static readonly string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
	static readonly Dictionary<string, string> prefs = File.Exists(file)
		? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file))
		: new Dictionary<string, string>();

	public static float GetFloat(string key, float defaultValue) =>
		prefs.TryGetValue(key, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
	public static string GetString(string key) => prefs.GetValueOrDefault(key, "");
	public static void SetFloat(string key, float value) => prefs[key] = value.ToString(CultureInfo.InvariantCulture);
	public static void SetString(string key, string value) => prefs[key] = value;
	/// <summary>
	/// Prefs reach the file only when Save is called, while Unity also writes them out when the
	/// application quits.
	/// </summary>
	public static void Save() => File.WriteAllText(file, JsonConvert.SerializeObject(prefs));
}

public static class JsonUtility {
	// Public and [SerializeField] fields, as Unity writes them.
	class Fields : DefaultContractResolver {
		/// <summary>
		/// Unlike Unity, this stub still writes and reads a public field marked NonSerialized.
		/// </summary>
		protected override List<MemberInfo> GetSerializableMembers(Type type) =>
			type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))).ToList<MemberInfo>();

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization serialization) {
			var p = base.CreateProperty(member, serialization);
			p.Readable = p.Writable = true;
			return p;
		}
	}

	static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new Fields() };

	public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
	public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);
}

public interface ISerializationCallbackReceiver {
	void OnBeforeSerialize();
	void OnAfterDeserialize();
}

public class SerializeField : Attribute { }
public class MultilineAttribute : Attribute { }
public class ExecuteInEditMode : Attribute { }

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RequireComponent : Attribute {
	public readonly Type type;

	public RequireComponent(Type type) => this.type = type;
}

public class CreateAssetMenuAttribute : Attribute {
	public string fileName { get; set; }
	public string menuName { get; set; }
}
