using UnityEngine;

/// <summary>
/// A monster part that hangs from the part it sits on through the joint on its root body.
/// </summary>
public class Limb : MonoBehaviour
{
    public Rigidbody2D root;
}
