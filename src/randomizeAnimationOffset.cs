using UnityEngine;

/// <summary>
/// The class name does not match the file name.
/// </summary>
public class randomizeAnimationOffset : MonoBehaviour {

    void Start() {
        var animator = GetComponent<Animator>();
        animator.Play(animator.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, Random.Range(0f, 1f));
    }

    void Update() {
    }
}
