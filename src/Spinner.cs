/*
 * Turns the object clockwise one full turn per second, independent of frame rate.
 */
using UnityEngine;

public class Spinner : MonoBehaviour {

	private void Update() {
        transform.Rotate(Vector3.forward, -360 * Time.deltaTime);
    }
}
