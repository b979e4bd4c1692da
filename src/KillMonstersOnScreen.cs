/*
 * One-shot pickup. When the player enters its trigger, it kills the body of every MonsterMind in
 * the scene and briefly slows time. It also plays its particles and sound, hides its sprite,
 * shakes the camera and destroys itself two seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public class KillMonstersOnScreen : MonoBehaviour
{
    public bool activated;
    public CinemachineImpulseSource shaker;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Player" && !activated)
        {
            activated = true;
            foreach(MonsterMind mind in FindObjectsOfType<MonsterMind>())
            {
                if(mind != null && mind.body != null && mind.body.GetComponent<Killable>())
                {
                    mind.body.GetComponent<Killable>().Kill();
                }
            }

            StartCoroutine(SlowMotion(0.11f));
            GetComponent<ParticleSystem>().Play();
            GetComponent<AudioSource>().Play();
            GetComponent<SpriteRenderer>().enabled = false;
            shaker.GenerateImpulse(new Vector3(11, 12, 0));

            Destroy(gameObject, 2);
        }
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so at scale 0.2 a wait of 0.11 lasts about 0.55 real
    /// seconds before normal speed returns.
    /// </summary>
    internal static System.Collections.IEnumerator SlowMotion(float timeToWait)
    {
        Time.timeScale = 0.2f;
        yield return new WaitForSeconds(timeToWait);

        Time.timeScale = 1;
    }
}
