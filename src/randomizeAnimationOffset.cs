using UnityEngine;

/// <summary>
/// The class name does not match the file name.
/// </summary>
public class randomizeAnimationOffset : MonoBehaviour {

    void Start() {
        var animator = GetComponent<Animator>();
    }

    void Update() {
    }
}
