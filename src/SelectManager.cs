using UnityEngine;
using UnityEngine.SceneManagement;

public class SelectManager : MonoBehaviour {

    private void Awake() {
        // Returning to the menu always drops any connection, so every path starts from a fresh
        // connect.
        if (PhotonNetwork.connected || PhotonNetwork.connecting) {
            PhotonNetwork.Disconnect();
        }
    }

    public void Multiplayer() {
        GameManager.OfflineMode = false;
        // A single player game left PhotonNetwork offline; GameManager.OfflineMode is what the
        // Game scene reads.
        PhotonNetwork.offlineMode = false;
        SceneManager.LoadScene("Lobby");
    }

    public void SinglePlayer() {
        GameManager.OfflineMode = true;

        // Game scene is expected to be loaded first in offline mode
        SceneManager.LoadScene("Game");
    }
}
