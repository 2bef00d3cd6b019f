using UnityEngine;

public class Bone : MonoBehaviour {

    public int Points {
        get { return State[0] + State[1]; }
    }

    /// <summary>
    /// The tile's two pip values, drawn from the boneyard when the tile is made.
    /// </summary>
    public int[] State { get; private set; }

    private void Awake() {
        State = Boneyard.Instance.Draw();
    }
}
