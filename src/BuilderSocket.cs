using UnityEngine;

/// <summary>
/// A point on a builder part that another part's snapper connects to.
/// </summary>
public class BuilderSocket : MonoBehaviour
{
    public BuilderPart connectedPart;

    public bool Empty
    {
        get { return connectedPart == null; }
    }
}
