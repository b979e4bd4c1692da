/*
 * Kills any Killable that enters its trigger, unless it is tagged Player or already dead. It then
 * emits a particle burst at the victim and plays an optional camera impulse and an optional sound.
 */
using UnityEngine;
using Cinemachine;

public class ExplodeShieldEffect : MonoBehaviour
{

    public ParticleSystem killParticles;
    public int killParticlesBurst = 30;
    public AudioSource killSound;

    void OnTriggerEnter2D(Collider2D collision)
    {
        Killable other = null;
        MonsterMind mind;
        // A monster's Killable sits on the body its MonsterMind references, not among the
        // collider's parents, so that path is tried first; other colliders use the nearest parent
        // Killable.
        if ((mind = collision.GetComponentInParent<MonsterMind>()) != null && mind.body != null && mind.body.GetComponent<Killable>() != null)
        {
            other = mind.body.GetComponent<Killable>();
        }
        else
        {
            other = collision.GetComponentInParent<Killable>();
        }
        
        if (other != null && other.tag != "Player" && !other.dead)
        {
            killParticles.transform.position = collision.transform.position;
            killParticles.Emit(killParticlesBurst);
            other.Kill();

            if (GetComponent<CinemachineImpulseSource>())
                GetComponent<CinemachineImpulseSource>().GenerateImpulse();

            if (killSound != null)
                killSound.Play();
        }
    }

}
