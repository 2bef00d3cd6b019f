// Stand-in for the Unity engine: UI, events, scenes and audio, as plain data with no rendering or sound.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public abstract class UnityEventBase {
		// The calls set up in a scene file.
		internal readonly List<Action> calls = new List<Action>();
	}

	public class UnityEvent : UnityEventBase {
		public void Invoke() => calls.ForEach(c => c());
	}

	public class UnityEvent<T0> : UnityEventBase {
		UnityAction<T0> listeners;

		public void AddListener(UnityAction<T0> call) => listeners += call;

		public void Invoke(T0 arg0) {
			calls.ForEach(c => c());
			listeners?.Invoke(arg0);
		}
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;

	public class Text : MonoBehaviour {
		public string text;
		public Color color = Color.white;
	}

	public class InputField : MonoBehaviour {
		string value = "";

		public UnityEvent<string> onValueChanged;

		public string text {
			get => value;
			set {
				if (this.value == value) return;
				this.value = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : MonoBehaviour {
		float number;

		public UnityEvent<float> onValueChanged;

		public float value {
			get => number;
			set {
				// Clamps to a fixed 0 to 1, where Unity uses the slider's own minValue and
				// maxValue.
				value = Mathf.Clamp01(value);
				if (number == value) return;
				number = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}

namespace UnityEngine.EventSystems {
	public class PointerEventData { }

	public interface IPointerClickHandler {
		void OnPointerClick(PointerEventData eventData);
	}
}

namespace UnityEngine.SceneManagement {
	using UnityEngine.Events;

	public struct Scene {
		public string name { get; internal set; }
	}

	public enum LoadSceneMode { Single }

	public static class SceneManager {
		// The host builds the scene's objects when this is raised.
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		/// <summary>
		/// Raises sceneLoaded at once, while Unity finishes loading the scene on the next frame.
		/// </summary>
		public static void LoadScene(string sceneName) {
			Engine.Unload();
			sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
		}
	}
}

namespace UnityEngine.Audio {
	public class AudioMixer : Object {
		// The exposed parameters, from the asset, in dB.
		public Dictionary<string, float> exposedParameters;

		public bool SetFloat(string name, float value) {
			if (!exposedParameters.ContainsKey(name)) return false;
			exposedParameters[name] = value;
			return true;
		}
	}
}
