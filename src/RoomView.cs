/*
 * One entry in the room list. The name label holds the room name that a click passes to
 * LobbyManager.Instance.JoinRoom, and the second label shows how full the room is.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RoomView : MonoBehaviour, IPointerClickHandler {
#pragma warning disable 0649    // variable never assigned to
    [SerializeField]
    private Text nameLabel;

    [SerializeField]
    private Text playerCountLabel;
#pragma warning restore 0649

    public string RoomName {
        get { return nameLabel.text; }
        set { nameLabel.text = value; }
    }

    public void OnPointerClick(PointerEventData eventData) {
        LobbyManager.Instance.JoinRoom(RoomName);
    }

    public void SetPlayerCount(int current, int maximum) {
        // For example, 1 / 2 for one player in a two-player room.
        playerCountLabel.text = string.Format("{0} / {1}", current, maximum);
    }
}
