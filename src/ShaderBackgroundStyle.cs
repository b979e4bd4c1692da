/*
 * Drives a background shader, in edit mode too, by pushing a gradient palette and float parameters
 * to the shared material of this object's Renderer. Transition restarts the clock and picks a fade
 * direction. Update then lerps _VisiblePixel from time*transitionSpeed, fades an optional
 * AudioSource the opposite way, and invokes whenTransitionIsDone at the end value. A sine sweep
 * can override the value instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

/// <summary>
/// ShaderBackgroundStyle object class
/// Shader Style control. Manage the transition in and out.
/// This is used for the background of the scene shader
/// </summary>
[ExecuteInEditMode]
public class ShaderBackgroundStyle : MonoBehaviour
{
    private Material inkshader;
    [Range(0.0f, 1.10f)]
    public float sliderShader;
    [Range(0.0f, 1.10f)]
    public float sliderShader2;
    public float noiseScale = 100.0f;
    public float transitionSpeed = .1f;
    public float AnimSpeed;
    public bool animateOff;
    public bool animateOn;
    public bool isParticleSystem;


    GradientColorKey[] colorPalette = new GradientColorKey[] {
        new GradientColorKey(new Color (.2f, 0, 1), 0.0f),new GradientColorKey(new Color (.2f, 0.2f, 0), 0.2f) ,
        new GradientColorKey(new Vector4( 0, 1f,0,0), 0.3f),
        new GradientColorKey(new Vector4( 1, 0.5f,.1f,0), 0.5f),
        new GradientColorKey(new Vector4( .2f, 0,1,0), 0.6f),
        new GradientColorKey(new Vector4( .2f, 0.5f,1f,0), 0.7f),
        new GradientColorKey(new Vector4( 0, 1f,.1f,0), 0.9f),
        new GradientColorKey(new Vector4( 0, 0f,1f,0), 1.0f),
    };
    private float time;
    public bool animateSliderValue;
    public UnityEvent whenTransitionIsDone;
    public AudioSource soundToFade;

    public Gradient Palette;


    void Start()
    {
        // sharedMaterial is the asset itself, so these values reach every renderer that uses it.
        inkshader = GetComponent<Renderer>().sharedMaterial;
      

        // Each gradient key becomes a Color whose alpha holds the key's time: green at 0.3 becomes
        // (0, 1, 0, 0.3).
        List<Color> newColors = Palette.colorKeys.Select(x => new Color(x.color.r, x.color.g, x.color.b, x.time)).ToList();
        
        inkshader.SetColorArray("colorPalette", newColors);
        inkshader.SetFloat("_VisiblePixel", sliderShader);
        inkshader.SetFloat("_Slider2", sliderShader2);
        inkshader.SetFloat("_NoiseScale", noiseScale);
        inkshader.SetFloat("_AnimationSpeed", AnimSpeed);
        inkshader.SetInt("_NumberOfColors", newColors.Count);
        
    }

    void Update()
    {
        // Repacked every frame so Palette changes reach the shader while running or editing.
        List<Color> newColors = Palette.colorKeys.Select(x => new Color(x.color.r, x.color.g, x.color.b, x.time)).ToList();
        inkshader.SetColorArray("colorPalette", newColors);
        inkshader.SetInt("_NumberOfColors", newColors.Count);




        time += Time.deltaTime;
        if (animateOff)
        {
            if (soundToFade != null)
            {
                // Volume rises from 0 to 1 as the image fades out; with transitionSpeed 0.1 both
                // finish after 10 seconds.
                soundToFade.volume = Mathf.Lerp(0, 1, time * transitionSpeed);
            }
            // Mathf.Lerp clamps t to 0..1, so once time*transitionSpeed reaches 1 this is exactly
            // 0 and the check below succeeds.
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
            if (sliderShader == 1)
            {
                animateOn = false;
                whenTransitionIsDone.Invoke();
            }
        }

        if (animateSliderValue)
        {
            // 0.5 ± 0.501 spans about -0.001 to 1.001, one cycle every 2π/0.3 ≈ 21 seconds, and
            // replaces any transition value.
            sliderShader = Mathf.Sin((time * 0.3f)) * 0.501f + 0.5f;
        }





        inkshader.SetFloat("_VisiblePixel", sliderShader);
        inkshader.SetFloat("_Slider2", sliderShader2);
        inkshader.SetFloat("_NoiseScale", noiseScale);
        inkshader.SetFloat("_AnimationSpeed", AnimSpeed);
    }

    public void Transition(bool on)
    {
        // Resetting time makes the next Update start the lerp from its first value.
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
