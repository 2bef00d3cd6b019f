/*
 * Starts rounds once enough players are ready. The ready count is set from outside, and when it
 * reaches the expected number on the master client, an RPC runs on every client that advances the
 * round number, tells each Player and raises RoundStarted. It also hands the local and remote
 * Player instances to their score displays through Player's events. On start it spawns this
 * client's HumanPlayer, making a one-player offline room first when needed. It returns to the
 * lobby when another player leaves.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : Photon.PunBehaviour {
    private int playerReadyCount = 0;

#pragma warning disable 0649

    [SerializeField]
    private PlayerScore localPlayerScore;

    [SerializeField]
    private PlayerScore remotePlayerScore;

#pragma warning restore 0649

    public static event Action RoundStarted;

    public static GameManager Instance { get; private set; }
    public static bool OfflineMode { get; set; }

    public bool AllPlayersReady {
        get { return playerReadyCount >= ExpectedPlayers; }
    }

    public int PlayerReadyCount {
        get { return playerReadyCount; }
        set {
            playerReadyCount = value;
            // Only the master starts the first round, once every player is in.
            if (PhotonNetwork.isMasterClient && playerReadyCount == ExpectedPlayers) {
                photonView.RPC("RpcBeginRound", PhotonTargets.All);
            }
        }
    }

    public int RoundNumber { get; private set; }

    private int ExpectedPlayers {
        get { return OfflineMode ? 1 : PhotonNetwork.room.maxPlayers; }
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {
        LobbyManager.ShowPlayerDisconnectedDialog = true;
        SceneManager.LoadScene("Lobby");
    }

    private void Awake() {
        Instance = this;
        Player.LocalInstantiated += OnLocalInstantiated;
        Player.RemoteInstantiated += OnRemoteInstantiated;
    }

    private void OnDestroy() {
        Player.LocalInstantiated -= OnLocalInstantiated;
        Player.RemoteInstantiated -= OnRemoteInstantiated;
    }

    private void OnLocalInstantiated(Player player) {
        localPlayerScore.Player = player;
    }

    private void OnRemoteInstantiated(Player player) {
        remotePlayerScore.Player = player;
    }

    [PunRPC]
    private void RpcBeginRound() {
        RoundNumber++;
        foreach (Player player in Player.AllPlayers) {
            player.OnBeginRound();
        }

        if (RoundStarted != null) {
            RoundStarted();
        }
    }

    private void Start() {
        if (OfflineMode) {
            PhotonNetwork.offlineMode = true;
            // The lobby, which sets the name online, is skipped.
            PhotonNetwork.playerName = Player.LocalPlayerName;
            PhotonNetwork.CreateRoom(null);
        }

        // This runs after the offline room is made, since instantiating over the network needs a
        // room.
        PhotonNetwork.Instantiate("HumanPlayer", Vector3.zero, Quaternion.identity, 0);
    }
}
