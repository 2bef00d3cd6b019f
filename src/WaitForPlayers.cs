/*
 * Deactivates its own object once GameManager reports all players ready.
 */
using UnityEngine;

public class WaitForPlayers : MonoBehaviour {
    private void Update() {
        if (GameManager.Instance.AllPlayersReady) {
            gameObject.SetActive(false);
        }
    }
}
