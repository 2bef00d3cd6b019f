/*
 * Each frame, shows the portrait or landscape menu to match the screen's shape.
 */
using UnityEngine;

public class UIActiveMenuOrientation : MonoBehaviour {

#pragma warning disable 0649    // variable never assigned to
    [SerializeField]
    private GameObject landscape;

    [SerializeField]
    private GameObject portrait;
#pragma warning restore 0649

    private void Update() {
        if (portrait != null) {
            // A square screen counts as portrait, so exactly one of the two is active.
            portrait.SetActive(Screen.height >= Screen.width);
        }

        if (landscape != null) {
            landscape.SetActive(Screen.height < Screen.width);
        }
    }
}
