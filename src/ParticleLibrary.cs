/*
 * Asset holding particle prefabs, loaded from Resources as ParticleLibrary on first access to
 * Instance.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ParticleLibrary", menuName = "Particle Library")]
public class ParticleLibrary : ScriptableObject {

    private static ParticleLibrary instance;

    public GameObject DefaultConnectParticle;

    public static ParticleLibrary Instance {
        get {
            // A failed load leaves the field null, so later accesses retry the load.
            if (instance == null) {
                instance = Resources.Load<ParticleLibrary>("ParticleLibrary");
            }
            return instance;
        }
    }
}
