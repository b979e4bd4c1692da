using System.Collections.Generic;
using UnityEngine;

public class ParticleCollision : MonoBehaviour
{
	ParticleSystem m_ParticleSystem;
	/// <summary>
	/// Reused across collisions so each call avoids a new allocation.
	/// </summary>
	List<ParticleCollisionEvent> m_CollisionEvents = new List<ParticleCollisionEvent>();
	
    void Start()
    {
        m_ParticleSystem = GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Unity calls this only when the particle system's collision module sends collision messages.
    /// </summary>
    void OnParticleCollision(GameObject other)
    {
        // These particle events are used in fire and electricity particle examples, co they need to be implmeneted on those objects.
        // Each impact can contain more then one event.
        int numCollisionEvents = m_ParticleSystem.GetCollisionEvents(other, m_CollisionEvents);
        for (int i = 0; i < numCollisionEvents; i++)
        {
            // Only the collider's own object is checked for ExtinguishableFire. Hits on anything
            // else are ignored.
            ExtinguishableFire extinguishableFire = m_CollisionEvents[i].colliderComponent.GetComponent<ExtinguishableFire>();
            if (extinguishableFire != null)
            {
                extinguishableFire.Extinguish();
            }
        }
    }
}
