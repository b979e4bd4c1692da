/*
 * Makes a physics hierarchy follow an animated one. Start lists the transforms under both roots in
 * GetComponentsInChildren order and pairs them by index. While animationBound is set, Update
 * SmoothDamps each physics transform toward its partner and also pushes its Rigidbody2D toward it.
 * A velocity list keeps each pair's damping state from frame to frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class PullToAnimationSkeleton : MonoBehaviour
{
    public Transform PhysicsRoot;
    public Transform AnimationRoot;

    List<Transform> physicTranforms = new List<Transform>();
    List<Transform> animationTranforms = new List<Transform>();
    List<Vector2> velocity = new List<Vector2>();
    public bool animationBound = false;

    Vector2 yVelocity = Vector2.zero;
    void Start()
    {
        // Pairing by index needs both hierarchies to list their transforms in the same order, with
        // each root at index 0.
        foreach (var t in PhysicsRoot.GetComponentsInChildren<Transform>())
        {
            physicTranforms.Add(t);
        }
        foreach (var t in AnimationRoot.GetComponentsInChildren<Transform>())
        {
            animationTranforms.Add(t);
        }
        // One zero velocity is stored per animation transform.
        foreach (var t in AnimationRoot.GetComponentsInChildren<Transform>())
        {
            velocity.Add(Vector2.zero);
        }
    }

    void Update()
    {
        if (!animationBound)
            return;
        for (int i = 0; i < physicTranforms.Count; ++i)
        {
            var v = velocity[i];
            GoToAnimation(1f, physicTranforms[i], animationTranforms[i], ref v);
            velocity[i] = v;
        }
    }

    void GoToAnimation(float strength, Transform physicsChild, Transform animationChild, ref Vector2 velocity)
    {
        var body = physicsChild.GetComponent<Rigidbody2D>();
        // The offset is taken before the position is smoothed, so the impulse points from the old
        // position toward the target.
        var delta = animationChild.position - physicsChild.position;
        // The velocity is passed by reference, so the damping state carries over between frames.
        var updatedPosition = Vector2.SmoothDamp(physicsChild.position, animationChild.position, ref velocity, 0.07f, 1000, Time.deltaTime);
        physicsChild.position = updatedPosition;
        // Adds an impulse of size strength (1 from Update) along the unit direction to the
        // animated position.
        body.AddForce(delta.normalized * strength, ForceMode2D.Impulse);
    }
}
