/*
 * Base for pop-up windows. Show<T> instantiates a prefab loaded from Resources by name, parents it
 * under the scene's Canvas, and returns its T component, or null if it has none. Each window fades
 * in over 0.2 seconds on Start. Close fades it out before destroying it.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CanvasGroupFader))]
public abstract class ModalWindow : MonoBehaviour {

    /// <summary>
    /// Successful loads are cached per name; a name that fails to load is looked up again on every
    /// call.
    /// </summary>
    private static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    private static Transform canvasTransform;
    private CanvasGroupFader canvasGroupFader;

    public void Close() {
        canvasGroupFader.Fade(0, 0.2f, () => { Destroy(gameObject); });
    }

    protected static T Show<T>(string prefabName) where T : ModalWindow {
        GameObject ui = Instantiate(GetPrefab(prefabName));
        ui.transform.SetParent(GetCanvasTransform(), worldPositionStays: false);
        return ui.GetComponent<T>();
    }

    private static Transform GetCanvasTransform() {
        // Unity's null check is also true once the cached canvas is destroyed by a scene change,
        // so a new canvas is found.
        if (canvasTransform == null) {
            canvasTransform = FindObjectOfType<Canvas>().transform;
        }
        return canvasTransform;
    }

    private static GameObject GetPrefab(string name) {
        GameObject prefab;
        if (prefabs.TryGetValue(name, out prefab) == false) {
            prefab = Resources.Load<GameObject>(name);
            if (prefab != null) {
                prefabs.Add(name, prefab);
            }
        }
        return prefab;
    }

    private void Awake() {
        canvasGroupFader = GetComponent<CanvasGroupFader>();
    }

    private void Start() {
        canvasGroupFader.Alpha = 0;
        canvasGroupFader.Fade(1, 0.2f);
    }
}
