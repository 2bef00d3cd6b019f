/*
 * Shows one Player's name, bone count and score, and turns all three yellow while it is that
 * player's turn. Assigning Player moves the Changed subscription to the new player and refreshes
 * the labels at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerScore : MonoBehaviour {

#pragma warning disable 0649    // variable never assigned to

    [SerializeField]
    private Text boneCountTextComponent;

    [SerializeField]
    private Text nameTextComponent;

    [SerializeField]
    private Text scoreTextComponent;
#pragma warning restore 0649

    private Player player;

    public Player Player {
        get { return player; }
        // A null value leaves the labels as they were.
        set {
            // Unsubscribing from the previous player stops it from updating this panel after a
            // swap.
            if (player != null) {
                player.Changed -= OnPlayerObjectChanged;
            }
            player = value;
            if (player != null) {
                Player.Changed += OnPlayerObjectChanged;
                OnPlayerObjectChanged();
            }
        }
    }

    private void OnDestroy() {
        // Drops the subscription so the Player's event no longer references this destroyed panel.
        Player = null;
    }

    private void OnPlayerObjectChanged() {
        // Each label is optional; a missing one is skipped.
        if (Player != null) {
            // Name
            if (nameTextComponent != null) {
                nameTextComponent.text = Player.Name;
                nameTextComponent.color = Player.IsMyTurn ? Color.yellow : Color.white;
            }

            // Bone Count
            if (boneCountTextComponent != null) {
                boneCountTextComponent.text = Player.BoneCount.ToString();
                boneCountTextComponent.color = Player.IsMyTurn ? Color.yellow : Color.white;
            }

            // Score Count
            if (scoreTextComponent != null) {
                scoreTextComponent.text = Player.Score.ToString();
                scoreTextComponent.color = Player.IsMyTurn ? Color.yellow : Color.white;
            }
        }
    }
}
