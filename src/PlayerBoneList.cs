/*
 * Manages the local hand as child Bone objects. SpawnBones adds copies of the prefab, and
 * ReturnBones gives bones back to the Boneyard. Both then write the new count to Player.Local,
 * which shares it over the network.
 */
using UnityEngine;

public class PlayerBoneList : MonoBehaviour {
#pragma warning disable 0649

    [SerializeField]
    private GameObject bonePrefab;

#pragma warning restore 0649

    public static PlayerBoneList Instance { get; private set; }

    public int RemainingPointsInHand {
        get {
            int remainingPoints = 0;

            Bone[] bones = GetComponentsInChildren<Bone>();
            foreach (Bone bone in bones) {
                remainingPoints += bone.Points;
            }

            // Rounds to the nearest 5: 12 points gives 2.4 and so 10, while 13 gives 2.6 and so
            // 15.
            if (remainingPoints > 0) {
                // Round to nearest 5
                return Mathf.RoundToInt(remainingPoints / 5f) * 5;
            } else {
                return 0;
            }
        }
    }

    /// <summary>
    /// Does not update the bone count on Player.Local.
    /// </summary>
    public void ClearBones() {
        foreach (Transform child in transform) {
            Destroy(child.gameObject);
        }
    }

    public void ReturnBones(int amount) {
        Bone[] bones = GetComponentsInChildren<Bone>();
        // A request for more bones than are held logs an error and changes nothing.
        if (amount > bones.Length) {
            Debug.LogError("ReturnBones: amount > bones.Length");
            return;
        }

        // Takes the first bones in child order.
        for (int i = 0; i < amount; i++) {
            Bone bone = bones[i];
            if (bone != null) {
                Boneyard.Instance.Insert(bone.State);
                Destroy(bone.gameObject);
            }
        }

        // Update Player
        if (Player.Local != null) {
            // Destroy takes effect at the end of the frame, so the count is computed rather than
            // read from the children.
            Player.Local.BoneCount = bones.Length - amount;
        }
    }

    public void SpawnBones(int amount) {
        if (bonePrefab == null) {
            return;
        }

        for (int i = 0; i < amount; i++) {
            GameObject bone = Instantiate(bonePrefab);
            bone.transform.SetParent(transform, worldPositionStays: false);
        }

        // Update Player
        if (Player.Local != null) {
            // New children are parented at once, so childCount already includes them.
            Player.Local.BoneCount = transform.childCount;
        }
    }

    private void Awake() {
        Instance = this;
    }
    
    private void Update() {
    }
}
