/*
 * Fills the Text with the formatting string, where {0} is the application version and {1} the
 * network version.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class VersionLabel : MonoBehaviour {
    [SerializeField]
    [Multiline]
    private string formatting;

    private void Start() {
        GetComponent<Text>().text = string.Format(formatting, Versioning.Application, Versioning.Network);
    }
}
