/*
 * Each physics step moves the object a fixedDeltaTime fraction toward the main camera's viewport
 * center.
 */
using UnityEngine;

public class SmoothLerpToCameraCenter : MonoBehaviour
{
    private Camera main;

    void Start()
    {
        main = Camera.main;
    }

    void FixedUpdate()
    {
        this.transform.position = Vector3.Lerp(this.transform.position, main.ViewportToWorldPoint(new Vector3(0.5f,0.5f,0)),Time.fixedDeltaTime);
    }
}
