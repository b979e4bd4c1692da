/*
 * Inspector settings for recursive tree generation: seed, iteration limits and merge distance,
 * plus an iteration counter whose setter logs a warning once it reaches maxAllowedIterations.
 */
using System;
using UnityEngine;

public class RTSettings : MonoBehaviour
{
    public bool useRandomSeed = true;
    public string seed;

    [Space]
    public int recursiveIterations = 6;
    public int maxAllowedIterations = 1000;
    public float mergeDistance = 100;

    [Space]
    [SerializeField] private int _totalIterations;
    public int runningCoroutines;

    public int TotalIterations
    {
        get => _totalIterations;
        set
        {
            _totalIterations = value;
            if (_totalIterations >= maxAllowedIterations)
            {
                Debug.Log("WARNING! Total iterations exceeded maximum allowed iterations(" + maxAllowedIterations + ").\nAll iterations where stopped.");
            }
        }
    }

    public void RandomizeSeed()
    {
        // The seed becomes the hash code of the current time, written as a decimal string.
        seed = DateTime.Now.GetHashCode().ToString();
    }
}
