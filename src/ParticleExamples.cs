/*
 * Serializable inspector data for one particle example: text, effect object, and spawn pose.
 */
using System;
using UnityEngine;

[Serializable]
public class ParticleExamples
{
    public string title;
    [TextArea] public string description;

    public bool isWeaponEffect;
    public GameObject particleSystemGO;
    public Vector3 particlePosition;
    public Vector3 particleRotation;
}
