using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Boneyard : MonoBehaviour, IPointerClickHandler {
    private readonly List<int[]> bones = new List<int[]>();

    public static Boneyard Instance { get; private set; }

    public int Count {
        get { return bones.Count; }
    }

    public int[] Draw() {
        int[] bone = bones[bones.Count - 1];
        bones.RemoveAt(bones.Count - 1);
        return bone;
    }

    /// <summary>
    /// Puts a tile back at a random place, so the pile stays shuffled.
    /// </summary>
    public void Insert(int[] bone) {
        bones.Insert(Random.Range(0, bones.Count + 1), bone);
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (bones.Count > 0) {
            Player.Local.OnDraw();
        }
    }

    private void Awake() {
        Instance = this;

        // The 28 tiles of a double-six set
        for (int left = 0; left <= 6; left++) {
            for (int right = left; right <= 6; right++) {
                Insert(new int[] { left, right });
            }
        }
    }
}
