/*
 * Gives this object's Image or Renderer its own material copy and animates its _VisiblePixel value
 * on the physics step, fading an optional AudioSource the opposite way. Transition restarts the
 * clock and re-arms firstTime. animateOn and animateOff stay set, so each step keeps pinning the
 * value at its end, while firstTime lets whenTransitionIsDone fire only once. An Image is hidden
 * while the value is nearly zero.
 */
using UnityEngine;
/// <summary>
/// ShaderSlider object class.
/// Shader Style control.
/// Manage the transition in and out. Runtime distortion.
/// </summary>
using UnityEngine.Events;
using UnityEngine.UI;

public class ShaderSlider : MonoBehaviour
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
    /// <summary>
    /// Public and true by default, so a fade started from the Inspector also fires the event once.
    /// </summary>
    public bool firstTime = true;
    public bool disableImageWhenZero = true;

    public Gradient Palette;


    void Start()
    {



        // The Image wins when both an Image and a Renderer are present.
        if (GetComponent<Image>()) //UI SHADER
        {

            // Copying the material keeps this object's parameter changes off everything else that
            // uses the original.
            GetComponent<Image>().material = new Material(GetComponent<Image>().material);
            inkshader = GetComponent<Image>().material;
        }
        else if (GetComponent<Renderer>()) //RBUT IT HAS TO BE QUAD .. BECAUSE SHADER SHOULD BE CAMERA NORMAL
        {
            GetComponent<Renderer>().material = new Material(GetComponent<Renderer>().material);
            inkshader = GetComponent<Renderer>().material;
            //this shadwer only works with camera normal knd screenposition... for the moment
            GetComponent<MeshRenderer>().sortingOrder = 10000;
            
        }



        inkshader.SetFloat("_VisiblePixel", sliderShader);
        inkshader.SetFloat("_NoiseScale", noiseScale);
        inkshader.SetFloat("_AnimationSpeed", AnimSpeed);

    }

    void FixedUpdate()
    {
        // fixedDeltaTime ties fades to the physics clock: with transitionSpeed 0.1 a fade lasts 10
        // seconds at any frame rate.
        time += Time.fixedDeltaTime;
        if (animateOff)
        {
            if (soundToFade != null)
            {
                soundToFade.volume = Mathf.Lerp(0, 1, time * transitionSpeed);
            }
            sliderShader = Mathf.Lerp(1, 0, time * transitionSpeed);
            // The one-shot flag, not animateOff, stops repeats, so the value stays pinned at 0 on
            // later steps without firing again.
            if (sliderShader == 0 && firstTime)
            {
                firstTime = false;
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
            if (sliderShader == 1 && firstTime)
            {
                firstTime = false;
                whenTransitionIsDone.Invoke();
            }
        }

        if (animateSliderValue)
        {
            // A sine sweep from about -0.001 to 1.001 that overrides any transition; at -0.001 the
            // Image check below hides the Image.
            sliderShader = Mathf.Sin((time * 0.3f)) * 0.501f + 0.5f;
        }


        if (disableImageWhenZero && GetComponent<Image>())
        {
            // The Image, when there is one, is hidden when nearly invisible, below 0.001.
            GetComponent<Image>().enabled = sliderShader > 0.001f;
        }


        inkshader.SetFloat("_VisiblePixel", sliderShader);
        inkshader.SetFloat("_NoiseScale", noiseScale);
        inkshader.SetFloat("_AnimationSpeed", AnimSpeed);
    }

    public void Transition(bool on)
    {
        time = 0;
        // Re-arms the one-shot event for this transition.
        firstTime = true;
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
