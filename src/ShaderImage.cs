/*
 * Animates a shader on a UI Image, in edit mode too. Each frame it sends the packed Palette, lerps
 * _VisiblePixel along time*transitionSpeed while a transition runs, fades an optional AudioSource
 * against it, and writes the float parameters. Transition chooses the direction and restarts the
 * clock, and whenTransitionIsDone fires once the end value is reached. Unlike the Renderer
 * variants it takes the Image's material and sets no _NumberOfColors.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;


/// <summary>
/// ShaderImage object class
/// Shader Style control. Manage the transition in and out.
/// This is used for UI images with the shader
/// </summary>
[ExecuteInEditMode]
public class ShaderImage : MonoBehaviour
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
        // Start reads the material once; Update fetches it again while it is null.
        inkshader = GetComponent<Image>().material;


        // Alpha carries the key time: a key (1, 0.5, 0.1) at 0.5 is sent as (1, 0.5, 0.1, 0.5).
        List<Color> newColors = Palette.colorKeys.Select(x => new Color(x.color.r, x.color.g, x.color.b, x.time)).ToList();

        inkshader.SetColorArray("colorPalette", newColors);
        inkshader.SetFloat("_VisiblePixel", sliderShader);
        inkshader.SetFloat("_Slider2", sliderShader2);
        inkshader.SetFloat("_NoiseScale", noiseScale);
        inkshader.SetFloat("_AnimationSpeed", AnimSpeed);

    }

    void Update()
    {
        //if it is null, keep trying to find it.. maybe it is instaciated in runtime...
        if (inkshader == null)
        {
            inkshader = GetComponent<Image>().material;
        }
             

        List<Color> newColors = Palette.colorKeys.Select(x => new Color(x.color.r, x.color.g, x.color.b, x.time)).ToList();
        inkshader.SetColorArray("colorPalette", newColors);
        
        time += Time.deltaTime;
        if (animateOff)
        {
            if (soundToFade != null)
            {
                // The sound grows as the image fades; with transitionSpeed 0.5 the fade and the
                // rise both end after 2 seconds.
                soundToFade.volume = Mathf.Lerp(0, 1, time * transitionSpeed);
            }
            // Lerp clamps t, so the value lands exactly on 0 once time*transitionSpeed is 1 or
            // more.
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
            // Reaches exactly 1 by the same clamping, which ends the fade-in and fires the event.
            if (sliderShader == 1)
            {
                animateOn = false;
                whenTransitionIsDone.Invoke();
            }
        }

        if (animateSliderValue)
        {
            // A sine sweep between about -0.001 and 1.001; it wins over any running transition.
            sliderShader = Mathf.Sin((time * 0.3f)) * 0.501f + 0.5f;
        }






        inkshader.SetFloat("_VisiblePixel", sliderShader);
        inkshader.SetFloat("_Slider2", sliderShader2);
        inkshader.SetFloat("_NoiseScale", noiseScale);
        inkshader.SetFloat("_AnimationSpeed", AnimSpeed);
    }

    public void Transition(bool on)
    {
        // Zeroing time makes the lerp restart from its first value on the next frame.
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
