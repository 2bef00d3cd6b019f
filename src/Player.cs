/*
 * Networked player state. Bone count, turn flag and score change only through buffered RPCs sent
 * to all clients, so every copy runs the same RPC method and late joiners get the replay. Each
 * change raises Changed. A change of turn also calls the OnBeginTurn or OnEndTurn hook for
 * subclasses. On Start, each instance registers in the static lists, becomes Local if it is the
 * owned HumanPlayer, and counts itself as ready in GameManager.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class Player : Photon.PunBehaviour {
    /// <summary>
    /// AllPlayers holds every registered instance; Remote holds those that are not the local
    /// HumanPlayer.
    /// </summary>
    public static readonly List<Player> AllPlayers = new List<Player>();
    public static readonly List<Player> Remote = new List<Player>();

    private int boneCount = 0;
    private bool isMyTurn = false;
    private int score = 0;

    public static event Action<Player> LocalInstantiated;
    public static event Action<Player> PlayerInstantiated;
    public static event Action<Player> RemoteInstantiated;

    public event Action<int> BoneCountChanged;
    public event Action Changed;

    public static Player Local { get; private set; }
    public static string LocalPlayerName {
        get { return PlayerPrefs.GetString("player-name"); }
        set {
            PlayerPrefs.SetString("player-name", value);
            PhotonNetwork.playerName = value;
        }
    }

    public int BoneCount {
        get { return boneCount; }
        set { photonView.RPC("RpcSetBoneCount", PhotonTargets.AllBuffered, value); }
    }

    public bool IsMyTurn {
        get { return isMyTurn; }
        set { photonView.RPC("RpcSetIsMyTurn", PhotonTargets.AllBuffered, value); }
    }

    /// <summary>
    /// Returns the Unity object's name, not PhotonNetwork.playerName.
    /// </summary>
    public string Name {
        get { return base.name; }
    }

    public int Score {
        get { return score; }
        set { photonView.RPC("RpcSetScore", PhotonTargets.AllBuffered, value); }
    }

    public void AddBones(int amount) {
        photonView.RPC("RpcAddBones", PhotonTargets.AllBuffered, amount);
    }

    public virtual void OnDraw() {
        AddBones(1);                    // You get one boney added to your hand when you draw
    }

    public virtual void OnBeginRound() {
    }

    public virtual void OnEndRound() {
        ReturnBones(BoneCount);         // All remaining boneys are returned to the pile
    }

    public void ReturnBones(int amount) {
        photonView.RPC("RpcReturnBones", PhotonTargets.AllBuffered, amount);
    }

    protected virtual void OnBeginTurn() {
    }

    protected virtual void OnEndTurn() {
    }

    [PunRPC]
    protected void RpcSetBoneCount(int value) {
        boneCount = value;
        OnBoneCountChanged(boneCount);
        OnChanged();
    }

    [PunRPC]
    protected void RpcSetIsMyTurn(bool value) {
        // Repeating the same value raises nothing, so the turn start or end hook runs once per
        // actual change.
        if (isMyTurn != value) {
            isMyTurn = value;
            OnChanged();
            if (value == true) {
                OnBeginTurn();
            } else {
                OnEndTurn();
            }
        }
    }

    [PunRPC]
    protected void RpcSetScore(int value) {
        score = value;
        OnChanged();
    }

    private void OnBoneCountChanged(int value) {
        if (BoneCountChanged != null) {
            BoneCountChanged(value);
        }
    }

    private void OnChanged() {
        if (Changed != null) {
            Changed();
        }
    }

    /// <summary>
    /// Removes the destroyed player from both static lists.
    /// </summary>
    private void OnDestroy() {
        Remote.Remove(this);
        AllPlayers.Remove(this);
    }

    private void OnPlayerInstantiated() {
        // Every other instance counts as remote, including one owned here that is not a
        // HumanPlayer.
        if (photonView.isMine && this is HumanPlayer) {
            Local = this;
            if (LocalInstantiated != null) {
                LocalInstantiated(this);
            }
        } else {
            Remote.Add(this);
            if (RemoteInstantiated != null) {
                RemoteInstantiated(this);
            }
        }

        AllPlayers.Add(this);
        if (PlayerInstantiated != null) {
            PlayerInstantiated(this);
        }

        // Runs once per instance on each client; GameManager.Instance must already exist by Start.
        GameManager.Instance.PlayerReadyCount++;
    }

    private void Start() {
        OnPlayerInstantiated();     // must be run on Start() so GameManager is available in singleplayer mode
    }
}
