/*
 * Version settings asset, loaded lazily from Resources as VersionSettings. Application reports
 * Unity's application version directly. Network reads the stored network field, which OnValidate
 * sets to the application version when it is empty.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "VersionSettings", menuName = "Version Settings")]
[ExecuteInEditMode]
public class Versioning : ScriptableObject, ISerializationCallbackReceiver {

    private static Versioning instance;

#pragma warning disable 0649    // variable never assigned to
    [SerializeField]
    private string application;

    [SerializeField]
    private string network;
#pragma warning restore 0649

    public static string Application {
        get { return UnityEngine.Application.version; }
    }

    public static Versioning Instance {
        get {
            if (instance == null) {
                instance = Resources.Load<Versioning>("VersionSettings");
            }
            return instance;
        }
    }

    public static string Network {
        // If the asset cannot be loaded, Instance is null and this throws.
        get { return Instance.network; }
    }

    public void OnAfterDeserialize() {
    }

    public void OnBeforeSerialize() {
    }

    /// <summary>
    /// Runs in the editor; the application field is filled first so that network can copy it.
    /// </summary>
    private void OnValidate() {
        if (string.IsNullOrEmpty(application)) {
            application = UnityEngine.Application.version;
        }

        if (string.IsNullOrEmpty(network)) {
            network = application;
        }
    }
}
