/*
 * Binds an InputField to the saved player name.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerNameInput : MonoBehaviour {
    private InputField inputField;

    private void Awake() {
        inputField = GetComponent<InputField>();
    }

    private void Start() {
        // Filled before the listener is added, so loading the name does not save it again.
        inputField.text = Player.LocalPlayerName;
        inputField.onValueChanged.AddListener((string username) => { Player.LocalPlayerName = username; });
    }
}
