using UnityEngine;

public class MobileOptimization : MonoBehaviour
{

    // Use this for initialization
    void Awake()
    {
        // Runs at 60 fps, since mobile platforms cap the frame rate lower by default.
        Application.targetFrameRate = 60;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
