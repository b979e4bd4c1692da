using UnityEngine;

/// <summary>
/// Culls its object while it is farther than cullDistance: SetCulledMode(true) once it goes beyond,
/// SetCulledMode(false) once it is back inside. The distance is checked every checkInterval seconds.
/// </summary>
public abstract class BaseCulling : MonoBehaviour
{
    public float cullDistance = 40;
    public float checkInterval = 0.5f;

    public bool isCulled { get; private set; }

    private float checkTimer;

    // The first check comes at a random point of the interval, so culled objects don't all check on
    // the same physics step.
    protected virtual void Start()
    {
        checkTimer = Random.Range(0f, checkInterval);
    }

    void FixedUpdate()
    {
        checkTimer -= Time.fixedDeltaTime;
        if (checkTimer > 0)
            return;
        checkTimer += checkInterval;

        bool beyond = getCurrentDistance() > cullDistance;
        if (beyond != isCulled)
        {
            isCulled = beyond;
            SetCulledMode(beyond);
        }
    }

    public abstract void SetCulledMode(bool culled);

    public abstract float getCurrentDistance();
}
