// Stand-in for the iTween animation library. Not iTween: MoveBy moves the object by the amount, evenly over
// the time, through a component that removes itself when done.
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 amount;
    float duration, elapsed;

    public static void MoveBy(GameObject target, Vector3 amount, float time)
    {
        var tween = target.AddComponent<iTween>();
        tween.amount = amount;
        tween.duration = time;
    }

    void Update()
    {
        float step = Mathf.Min(Time.deltaTime, duration - elapsed);
        elapsed += step;
        transform.position += amount * (duration > 0 ? step / duration : 1);
        if (elapsed >= duration) Destroy(this);
    }
}
