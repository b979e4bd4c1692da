using UnityEngine;

/// <summary>
/// Keeps its object at parentTransform.position + offset_initial without being its child.
/// </summary>
public class FollowParent : MonoBehaviour
{
    public Transform parentTransform;
    public Vector3 offset_initial;

    void LateUpdate()
    {
        if (parentTransform != null)
            transform.position = parentTransform.position + offset_initial;
    }
}
