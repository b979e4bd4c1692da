/*
 * P toggles pause and Shift+P toggles slow motion by setting Time.timeScale; while paused, a
 * coroutine lets O advance play in short real-time bursts. The two flags are shared state: turning
 * slow motion on clears pause, and updateTimeScale derives the scale from both.
 */
using System.Collections;
using UnityEngine;

public class ScreenshotPauseKey : MonoBehaviour {
    bool paused;
    bool slomo;

    void Update () {
        if (Input.GetKeyDown(KeyCode.P))
        {
            if(Input.GetKey(KeyCode.LeftShift)) {
                slomo = !slomo;
                if (slomo) {
                    paused = false;
                }
                updateTimeScale();
            } else {
                paused = !paused;
                if (paused) {
                    StartCoroutine(FrameStepLoop());
                }                
                updateTimeScale();
           }
        }
    }

    IEnumerator FrameStepLoop() {
        var frameforward = false;
        while(paused) {
            var pressed = Input.GetKey(KeyCode.O);
            // Steps only on the press edge, so holding O advances once.
            if(pressed && !frameforward) {
                Time.timeScale = 1f;
                yield return new WaitForSecondsRealtime(0.05f);
                // P may have unpaused during the wait, so the scale follows the current state.
                updateTimeScale();
            }
            else
            {
                // Unscaled wait, since a scaled one would never end while timeScale is 0.
                yield return new WaitForSecondsRealtime(0.01f);
            }
            frameforward = pressed;
        }
    }

    void updateTimeScale() {
        if (paused) {
            Time.timeScale = 0;
        } else {
            Time.timeScale = slomo ? 0.1f : 1f;
        }
    }
}
