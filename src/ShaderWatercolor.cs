/*
 * Controls a palette-driven shader on a Renderer or, with isParticleSystem, a
 * ParticleSystemRenderer, in edit mode too. Each frame it sends the packed Palette and advances a
 * clock. While a transition runs it lerps _VisiblePixel between 0 and 1 along
 * time*transitionSpeed, fades an optional AudioSource the other way, and fires
 * whenTransitionIsDone at the end. Transition sets the direction and zeroes the clock.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using UnityEngine.UI;


/// <summary>
/// ShaderWatercolor object class.
/// Shader Style control.
/// Manage the transition in and out. Runtime distortion.
/// </summary>
[ExecuteInEditMode]
public class ShaderWatercolor : MonoBehaviour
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
        inkshader = GetComponent<Renderer>().sharedMaterial;
        // For a particle system, the ParticleSystemRenderer's material replaces the one read
        // above; both are shared materials.
        if (isParticleSystem)
        {
            inkshader = GetComponent<ParticleSystemRenderer>().sharedMaterial;
        }

        // Key time goes into alpha: blue (0, 0, 1) at 1.0 becomes (0, 0, 1, 1).
        List<Color> newColors = Palette.colorKeys.Select(x => new Color(x.color.r, x.color.g, x.color.b, x.time)).ToList();

        inkshader.SetColorArray("colorPalette", newColors);
        inkshader.SetFloat("_VisiblePixel", sliderShader);
        inkshader.SetFloat("_Slider2", sliderShader2);
        inkshader.SetFloat("_NoiseScale", noiseScale);
        inkshader.SetFloat("_AnimationSpeed", AnimSpeed);

    }

    void Update()
    {
        // Repacked each frame so Palette edits reach the shader at once.
        List<Color> newColors = Palette.colorKeys.Select(x => new Color(x.color.r, x.color.g, x.color.b, x.time)).ToList();
        inkshader.SetColorArray("colorPalette", newColors);
        time += Time.deltaTime;
        if (animateOff)
        {
            if (soundToFade != null)
            {
                // Volume climbs while the image fades out; with transitionSpeed 0.25 both take 4
                // seconds.
                soundToFade.volume = Mathf.Lerp(0, 1, time * transitionSpeed);
            }
            // Lerp clamps t at 1, which makes exact equality with 0 reachable.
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
            // The same clamp gives exactly 1 here, ending the fade-in.
            if (sliderShader == 1)
            {
                animateOn = false;
                whenTransitionIsDone.Invoke();
            }
        }

        if (animateSliderValue)
        {
            // A sine override spanning about -0.001 to 1.001; animateSliderValue beats any
            // transition.
            sliderShader = Mathf.Sin((time * 0.3f)) * 0.501f + 0.5f;
        }






        inkshader.SetFloat("_VisiblePixel", sliderShader);
        inkshader.SetFloat("_Slider2", sliderShader2);
        inkshader.SetFloat("_NoiseScale", noiseScale);
        inkshader.SetFloat("_AnimationSpeed", AnimSpeed);
    }

    public void Transition(bool on)
    {
        // Zeroed so the new fade starts at its first value.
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
