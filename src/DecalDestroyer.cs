/*
 * Destroys its own GameObject lifeTime seconds after Start, using a coroutine delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DecalDestroyer : MonoBehaviour
{
    public float lifeTime = 5f;

	private IEnumerator Start ()
	{
		yield return new WaitForSeconds(lifeTime);
		Destroy(gameObject);
	}
}
