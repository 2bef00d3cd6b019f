using UnityEngine;

public class HumanPlayer : Player, IPlayer {

    /// <summary>
    /// Only the owner holds the hand; the other clients see it through BoneCount.
    /// </summary>
    [PunRPC]
    public void RpcAddBones(int amount) {
        if (photonView.isMine) {
            PlayerBoneList.Instance.SpawnBones(amount);
        }
    }

    [PunRPC]
    protected void RpcReturnBones(int amount) {
        if (photonView.isMine) {
            PlayerBoneList.Instance.ReturnBones(amount);
        }
    }

    private void Awake() {
        name = photonView.owner.name;
    }
}
