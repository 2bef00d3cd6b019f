// Stand-in for the Unity engine: objects, components, the frame loop, and Resources and scenes read
// from JSON. No rendering, physics, editor or coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine;

public class Object {
	internal bool destroyed;

	public virtual string name { get; set; }

	// A destroyed object compares equal to null, as in Unity.
	public static bool operator ==(Object a, Object b) => Dead(a) && Dead(b) || ReferenceEquals(a, b);
	public static bool operator !=(Object a, Object b) => !(a == b);
	static bool Dead(Object o) => o is null || o.destroyed;

	internal Object Clone() => (Object)MemberwiseClone();

	public static GameObject Instantiate(GameObject original) {
		var map = new Dictionary<object, object>();
		var clone = Engine.Copy(original, map);
		clone.name += "(Clone)";
		foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
			foreach (var f in Engine.Fields(c.GetType())) {
				var v = f.GetValue(c);
				// Event fields get new empty events here, so a clone loses its persistent
				// listeners, unlike Unity, which copies them.
				if (v is UnityEventBase) f.SetValue(c, Activator.CreateInstance(f.FieldType));
				else if (v != null && map.TryGetValue(v, out var copy)) f.SetValue(c, copy);
			}
		Engine.Add(new[] { clone });
		return clone;
	}

	/// <summary>
	/// Only GameObjects can be destroyed here, since a component fails the cast and throws, unlike
	/// Unity, which removes just that component.
	/// </summary>
	public static void Destroy(Object obj) => Engine.dying.Add((GameObject)obj);
	/// <summary>
	/// This takes only a GameObject, while Unity also accepts a component and keeps its GameObject.
	/// </summary>
	public static void DontDestroyOnLoad(Object target) => ((GameObject)target).keep = true;
	public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
	public static T[] FindObjectsOfType<T>() where T : Object =>
		Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
}

public sealed class GameObject : Object {
	internal readonly List<Component> components = new List<Component>();
	internal bool keep, inScene;

	public GameObject(string name) : this(name, true) { }

	internal GameObject(string name, bool inScene) {
		this.name = name;
		transform = AddComponent<Transform>();
		if (inScene) Engine.Add(new[] { this });
	}

	public bool activeSelf { get; internal set; } = true;
	public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
	public Transform transform { get; }

	/// <summary>
	/// This matches the name alone, unlike Unity, which also takes a path with slashes.
	/// </summary>
	public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);

	public void SetActive(bool value) {
		activeSelf = value;
		if (inScene) Engine.Wake(this);
	}

	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

	internal Component AddComponent(Type type) {
		foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			if (GetComponent(r.type) == null) AddComponent(r.type);
		var c = (Component)Activator.CreateInstance(type, true);
		c.gameObject = this;
		foreach (var f in Engine.Fields(type).Where(f => typeof(UnityEventBase).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null))
			f.SetValue(c, Activator.CreateInstance(f.FieldType));
		components.Add(c);
		if (inScene) Engine.Wake(this);
		return c;
	}

	internal Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
	public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
	public T[] GetComponents<T>() => components.OfType<T>().ToArray();
	public T[] GetComponentsInChildren<T>() => Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
	internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);
}

public class Component : Object {
	internal bool awoken, started;

	public GameObject gameObject { get; internal set; }
	public Transform transform => gameObject.transform;
	public override string name { get => gameObject.name; set => gameObject.name = value; }

	public T GetComponent<T>() => gameObject.GetComponent<T>();
	public T[] GetComponents<T>() => gameObject.GetComponents<T>();
	public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
}

public class MonoBehaviour : Component { }

public class ScriptableObject : Object { }

public class Transform : Component, IEnumerable {
	internal readonly List<Transform> children = new List<Transform>();

	public Transform parent { get; private set; }
	public int childCount => children.Count;
	public Vector3 eulerAngles { get; private set; }

	/// <summary>
	/// The second argument is ignored here, since there are no positions to keep.
	/// </summary>
	public void SetParent(Transform parent, bool worldPositionStays = true) {
		this.parent?.children.Remove(this);
		this.parent = parent;
		parent?.children.Add(this);
	}

	public void Rotate(Vector3 axis, float angle) => eulerAngles += axis * angle;
	public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
}

// The host's side: it loads scenes, runs frames and presses keys through this.
public static class Engine {
	internal static readonly List<GameObject> objects = new List<GameObject>();
	internal static readonly List<GameObject> dying = new List<GameObject>();
	static DateTime last = DateTime.Now;

	public static void Press(KeyCode key) => Input.next.Add(key);

	// A scene is a tree like a prefab's; its paths start at the top, whose children become roots.
	public static void Load(JObject scene) {
		var roots = Build(scene, "").transform.children.Select(t => t.gameObject).ToList();
		roots.ForEach(g => g.transform.SetParent(null));
		Add(roots);
	}

	public static void Frame() {
		// The wall-clock gap between frames is used uncapped, unlike Unity, which limits it to
		// Time.maximumDeltaTime.
		Time.deltaTime = (float)(DateTime.Now - last).TotalSeconds;
		last = DateTime.Now;
		(Input.down, Input.next) = (Input.next, new HashSet<KeyCode>());
		var behaviours = objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		foreach (var b in behaviours.Where(b => !b.started && Live(b))) {
			b.started = true;
			Send(b, "Start");
		}
		foreach (var b in behaviours.Where(b => b.started && Live(b))) Send(b, "Update");
		dying.ToList().ForEach(Kill);
		dying.Clear();
	}

	internal static void Unload() => objects.Where(g => !g.keep && g.transform.parent == null).ToList().ForEach(Kill);

	static bool Live(Component c) => c.awoken && !c.destroyed && c.gameObject.activeInHierarchy;

	static void Kill(GameObject g) {
		if (g.destroyed) return;
		g.transform.SetParent(null);
		foreach (var o in g.Tree().ToList()) {
			foreach (var c in o.components) {
				if (c.awoken && !c.destroyed) Send(c, "OnDestroy");
				c.destroyed = true;
			}
			o.destroyed = true;
			objects.Remove(o);
		}
	}

	internal static void Add(IList<GameObject> roots) {
		foreach (var o in roots.SelectMany(g => g.Tree())) {
			o.inScene = true;
			objects.Add(o);
		}
		foreach (var g in roots) Wake(g);
	}

	// Awake runs once, when a component is first in the scene and active.
	internal static void Wake(GameObject g) {
		foreach (var c in g.Tree().Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList())
			if (!c.awoken) {
				c.awoken = true;
				Send(c, "Awake");
			}
	}

	static void Send(Component c, string message) {
		for (var t = c.GetType(); t != typeof(Component); t = t.BaseType) {
			var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m == null) continue;
			try {
				m.Invoke(c, null);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
			}
			return;
		}
	}

	internal static IEnumerable<FieldInfo> Fields(Type t) {
		for (; t != typeof(Object); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				yield return f;
	}

	internal static GameObject Copy(GameObject source, Dictionary<object, object> map) {
		var g = new GameObject(source.name, false) { activeSelf = source.activeSelf };
		map[source] = g;
		map[source.transform] = g.transform;
		foreach (var c in source.components.Skip(1)) {
			var copy = (Component)c.Clone();
			g.components.Add(copy);
			map[c] = copy;
		}
		foreach (var child in source.transform.children) Copy(child.gameObject, map).transform.SetParent(g.transform);
		return g;
	}

	internal static Type FindType(string name) =>
		new[] { typeof(Object).Assembly, Application.game }.SelectMany(a => a.GetTypes()).First(t => t.Name == name);

	// Fields are set once the whole tree is built, so that paths can name any object in it.
	internal static GameObject Build(JObject json, string name) {
		var fixes = new List<Action>();
		var root = Make(json, name, fixes, null);
		fixes.ForEach(f => f());
		return root;
	}

	static GameObject Make(JObject json, string name, List<Action> fixes, GameObject root) {
		var g = new GameObject((string)json["name"] ?? name, false) { activeSelf = (bool?)json["active"] ?? true };
		root = root ?? g;
		foreach (var p in ((JObject)json["components"] ?? new JObject()).Properties()) {
			var type = FindType(p.Name);
			var c = g.GetComponent(type) ?? g.AddComponent(type);
			foreach (var f in ((JObject)p.Value).Properties()) fixes.Add(() => Set(c, f.Name, f.Value, root));
		}
		foreach (JObject child in json["children"] ?? new JArray()) Make(child, null, fixes, root).transform.SetParent(g.transform);
		return g;
	}

	internal static void Set(Object target, string field, JToken value, GameObject root) {
		var f = Fields(target.GetType()).First(x => x.Name == field);
		f.SetValue(target, Value(f.FieldType, value, root));
	}

	// A Component or GameObject names a path in the same tree ("." is its root), else a resource.
	static object Value(Type type, JToken value, GameObject root) {
		if (typeof(UnityEventBase).IsAssignableFrom(type)) {
			var e = (UnityEventBase)Activator.CreateInstance(type);
			foreach (var call in value) e.calls.Add(Call(call, root));
			return e;
		}
		if (!typeof(Object).IsAssignableFrom(type)) return value.ToObject(type);
		var g = Find(root, (string)value);
		if (g == null) return Resources.Load((string)value);
		return type == typeof(GameObject) ? g : g.GetComponent(type);
	}

	// A persistent call: {"target": PATH, "method": NAME, "arg": VALUE}.
	static Action Call(JToken call, GameObject root) {
		var name = (string)call["method"];
		var target = Find(root, (string)call["target"]).components.First(c => c.GetType().GetMethod(name) != null);
		var method = target.GetType().GetMethod(name);
		var args = method.GetParameters().Select(p => Value(p.ParameterType, call["arg"], root)).ToArray();
		return () => method.Invoke(target, args);
	}

	static GameObject Find(GameObject root, string path) {
		var g = root;
		foreach (var n in path.Split('/').Where(n => n != "."))
			g = g?.transform.children.Select(t => t.gameObject).FirstOrDefault(o => o.name == n);
		return g;
	}
}

public static class Resources {
	static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

	public static T Load<T>(string path) where T : Object => Load(path) as T;

	// A prefab is {"components": ..., "children": ...}; an asset is {"type": TYPE, field: value, ...}.
	internal static Object Load(string path) {
		if (!loaded.TryGetValue(path, out var o)) {
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			if (!File.Exists(file)) return null;
			var json = JObject.Parse(File.ReadAllText(file));
			if (json["type"] == null) {
				o = Engine.Build(json, path);
			} else {
				o = (Object)Activator.CreateInstance(Engine.FindType((string)json["type"]));
				o.name = path;
				foreach (var p in json.Properties().Where(p => p.Name != "type")) Engine.Set(o, p.Name, p.Value, null);
			}
			loaded[path] = o;
		}
		return o;
	}
}
