using UnityEngine;

/// <summary>
/// A fire that water particles put out (see ParticleCollision).
/// </summary>
public class ExtinguishableFire : MonoBehaviour
{
    public void Extinguish()
    {
        foreach (var particles in GetComponentsInChildren<ParticleSystem>())
            particles.Stop();
    }
}
