/*
 * Contract for creating a GameObject from a prefab id at a given position and rotation, and for
 * disposing of one.
 */
using UnityEngine;

public interface IPunPrefabPool {
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
    void Destroy(GameObject gameObject);
}
