using UnityEngine;

/// <summary>
/// Starts the Animator's current state at a random point, so copies of one object don't animate in step.
/// </summary>
public class randomizeAnimationOffset : MonoBehaviour {

    void Start() {
        var animator = GetComponent<Animator>();
        animator.Play(animator.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, Random.Range(0f, 1f));
    }

    void Update() {
    }
}
