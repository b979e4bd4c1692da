/*
 * Sets Unity's global Time.timeScale, which speeds up or slows down everything that runs on scaled
 * time.
 */
using UnityEngine;

public class SpecialEffectHelper : MonoBehaviour
{
	public void SetTimeScale(float value)
	{
		Time.timeScale = value;
	}
}
