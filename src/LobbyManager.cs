/*
 * Drives the lobby scene. Start configures PhotonNetwork and connects. Each room list update
 * rebuilds the list with one RoomView per room that still has space. Both clicking a RoomView and
 * creating a room go through JoinRoom. Connection progress shows in a spinner, a connect button
 * and a status text. Once a room is joined, the master client loads the Game scene. A static flag
 * carries a player-disconnected notice back into this scene from a finished game.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LobbyManager : Photon.PunBehaviour {
    /// <summary>
    /// Static so it survives scene changes; Start shows the dialog once and then clears the flag.
    /// </summary>
    private static bool showPlayerDisconnectedDialog = false;

#pragma warning disable 0649

    [SerializeField]
    private GameObject roomViewPrefab;

    [SerializeField]
    private Transform roomListTransform;

    [SerializeField]
    private InputField newRoomNameInput;

    [SerializeField]
    private GameObject roomListSpinner;

    [SerializeField]
    private Text roomListText;

    [SerializeField]
    private GameObject connectButton;

#pragma warning restore 0649

    /// <summary>
    /// Set in Awake, so the most recently awakened lobby wins; RoomView uses it to join rooms.
    /// </summary>
    public static LobbyManager Instance { get; private set; }
    public static bool ShowPlayerDisconnectedDialog {
        get { return showPlayerDisconnectedDialog; }
        set { showPlayerDisconnectedDialog = value; }
    }

    public void Connect() {
        // Presses while already connected do nothing. The network version string is passed as
        // Photon's game version, which keeps clients with different values apart.
        if (PhotonNetwork.connectedAndReady == false) {
            PhotonNetwork.ConnectUsingSettings(Versioning.Network);

            SetSpinnerActive(true);
            SetConnectButtonActive(false);
            SetRoomListText(null);
        }
    }

    public string GetNewRoomName() {
        // Uses the typed room name first, else one built from the player name, such as X's Game
        // Room for a player named X; returns null when both are empty.
        if (newRoomNameInput != null && string.IsNullOrEmpty(newRoomNameInput.text) == false) {
            return newRoomNameInput.text;
        } else if (string.IsNullOrEmpty(Player.LocalPlayerName) == false) {
            return string.Format("{0}'s Game Room", Player.LocalPlayerName);
        } else {
            return null;
        }
    }

    public void JoinRoom(string roomName) {
        // Check if a Player Name has been entered
        if (string.IsNullOrEmpty(Player.LocalPlayerName)) {
            DialogWindow.Show("No Player Name", "You must enter a name to join a game room.");
            return;
        }

        // When not connected, the request is dropped without feedback.
        if (PhotonNetwork.connectedAndReady) {
            // An empty name means create: JoinOrCreateRoom enters a room of that name if it
            // exists, otherwise it makes a two-player room.
            if (string.IsNullOrEmpty(roomName)) {
                string newRoomName = GetNewRoomName();
                if (newRoomName != null) {
                    PhotonNetwork.JoinOrCreateRoom(newRoomName, new RoomOptions { MaxPlayers = 2 }, TypedLobby.Default);
                } else {
                    Debug.Log("Unable to create a new game room: No name was supplied.");
                }
            } else {
                PhotonNetwork.JoinRoom(roomName);
            }
        }
    }

    public override void OnConnectedToPhoton() {
        Debug.Log("Connection to Photon was established.");
    }

    public override void OnFailedToConnectToPhoton(DisconnectCause cause) {
        SetSpinnerActive(false);
        SetConnectButtonActive(true);
        SetRoomListText("Unable to connect to server.");
    }

    public override void OnJoinedRoom() {
        Debug.Log(string.Format("Joined room: '{0}'.", PhotonNetwork.room.name));

        // Only the master client loads the scene; automaticallySyncScene, set in Start, makes the
        // other client follow.
        if (PhotonNetwork.isMasterClient) {
            SceneManager.LoadScene("Game");
        }
    }

    public override void OnReceivedRoomListUpdate() {
        Debug.Log("Refreshing room list.");
        SetSpinnerActive(false);

        if (roomListTransform == null) {
            return;
        }
        
        // Old entries are destroyed before new ones are added, because GetRoomList returns the
        // whole list each time.
        foreach (Transform child in roomListTransform) {
            Destroy(child.gameObject);
        }

        // Full rooms are hidden: a room at 2 of 2 players is skipped, while one at 1 of 2 is
        // shown.
        var rooms = PhotonNetwork.GetRoomList().Where(room => room.playerCount < room.maxPlayers).ToList();
        foreach (RoomInfo roomInfo in rooms) {
            AddRoomToList(roomInfo);
        }

        if (rooms.Count == 0) {
            SetRoomListText("No games were found.");
        } else {
            SetRoomListText(null);
        }
    }

    public void ShowOptions() {
        OptionsWindow.Show();
    }

    private void AddRoomToList(RoomInfo roomInfo) {
        if (roomInfo == null || roomViewPrefab == null || roomListTransform == null) {
            return;
        }

        GameObject ui = Instantiate(roomViewPrefab);
        ui.transform.SetParent(roomListTransform, worldPositionStays: false);
        RoomView roomView = ui.GetComponent<RoomView>();
        if (roomView != null) {
            roomView.RoomName = roomInfo.name;
            roomView.SetPlayerCount(roomInfo.playerCount, roomInfo.maxPlayers);
        }
    }
    
    private void Awake() {
        Instance = this;
    }
    
    private void SetConnectButtonActive(bool value) {
        if (connectButton != null) {
            connectButton.SetActive(value);
        }
    }

    /// <summary>
    /// With overwrite false, the text is written only when the label is empty; every call here uses
    /// the default of true.
    /// </summary>
    private void SetRoomListText(string value, bool overwrite = true) {
        if (roomListText != null) {
            if (string.IsNullOrEmpty(roomListText.text) || overwrite) {
                roomListText.text = value;
            }
        }
    }

    private void SetSpinnerActive(bool value) {
        if (roomListSpinner != null) {
            roomListSpinner.SetActive(value);
        }
    }

    private void Start() {
        VolumeOption.Load("MusicVolume");
        VolumeOption.Load("EffectsVolume");

        // autoJoinLobby makes the client enter the default lobby after connecting, so room list
        // updates arrive.
        PhotonNetwork.autoJoinLobby = true;
        PhotonNetwork.logLevel = PhotonLogLevel.Full;
        PhotonNetwork.automaticallySyncScene = true;
        // Copies the saved name to Photon before any room is joined.
        PhotonNetwork.playerName = Player.LocalPlayerName;
            
        if (PhotonNetwork.inRoom) {
            // If this scene was loaded while in a game room, leave that room
            PhotonNetwork.LeaveRoom();
        } else {
            Connect();
        }

        // Show player disconnected dialog if flag is true
        if (showPlayerDisconnectedDialog) {
            // Cleared first so the notice appears only once.
            showPlayerDisconnectedDialog = false;
            DialogWindow.Show("Player Disconnected", "Game ended due to an opponent player disconnecting.");
        }
    }

    private void Update() {
        // Escape returns to the Select scene, whose SelectManager disconnects from Photon in
        // Awake.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            SceneManager.LoadScene("Select");
        }
    }
}
