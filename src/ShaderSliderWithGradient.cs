/*
 * Animates the _VisiblePixel value of this Renderer's shared material on the physics step, along
 * with noise scale and animation speed, and fades an optional AudioSource the opposite way.
 * Transition restarts the clock and sets a direction. When the end value is reached, the flag
 * clears and whenTransitionIsDone fires.
 */
using UnityEngine;
/// <summary>
/// ShaderSliderWithGradient object class.
/// Shader Style control.
/// Manage the transition in and out. Runtime distortion.
/// </summary>
using UnityEngine.Events;
using UnityEngine.UI;

public class ShaderSliderWithGradient : MonoBehaviour
{
    private Material inkshader;
    [Range(0.0f, 1f)]
    public float sliderShader;
    public float noiseScale = 100.0f;
    public float transitionSpeed = .1f;
    public float AnimSpeed;
    public bool animateOff;
    public bool animateOn;

    private float time;
    public bool animateSliderValue;
    public UnityEvent whenTransitionIsDone;
    public AudioSource soundToFade;   
    public Gradient colorGradient;

    void Start()
    {
        // sharedMaterial is not copied, so every renderer using this material shows the same
        // animation.
        inkshader = GetComponent<Renderer>().sharedMaterial;

        inkshader.SetFloat("_VisiblePixel", sliderShader);
        inkshader.SetFloat("_NoiseScale", noiseScale);
        inkshader.SetFloat("_AnimationSpeed", AnimSpeed);

    }

    void FixedUpdate()
    {
        // Counted in fixed steps: with transitionSpeed 0.2 a fade takes 5 seconds.
        time += Time.fixedDeltaTime;
        if (animateOff)
        {
            if (soundToFade != null)
            {
                soundToFade.volume = Mathf.Lerp(0, 1, time * transitionSpeed);
            }
            sliderShader = Mathf.Lerp(1, 0, time * transitionSpeed);
            // Fires once, when the fade-out reaches 0.
            if (sliderShader == 0)
            {
                animateOff = false;
                whenTransitionIsDone.Invoke();
            }

        }
        else if (animateOn)
        {
            if (soundToFade != null)
            {
                soundToFade.volume = Mathf.Lerp(1, 0, time * transitionSpeed);
            }
            sliderShader = Mathf.Lerp(0, 1, time * transitionSpeed);
            // Lerp clamps t, so exactly 1 is reached once time*transitionSpeed is 1 or more.
            if (sliderShader == 1)
            {
                animateOn = false;
                whenTransitionIsDone.Invoke();
            }
        }

        if (animateSliderValue)
        {
            // Overrides the transition with a sine sweep of about -0.001 to 1.001, one cycle every
            // ≈21 seconds.
            sliderShader = Mathf.Sin((time * 0.3f)) * 0.501f + 0.5f;
        }






        inkshader.SetFloat("_VisiblePixel", sliderShader);
        inkshader.SetFloat("_NoiseScale", noiseScale);
        inkshader.SetFloat("_AnimationSpeed", AnimSpeed);
    }

    public void Transition(bool on)
    {
        // Restarting time from 0 makes the lerp begin at its start value.
        time = 0;
        if (on)
        {
            sliderShader = 0;
            animateOn = true;
            animateOff = false;
        }
        else
        {
            sliderShader = 1;
            animateOff = true;
            animateOn = false;
        }
    }
}
