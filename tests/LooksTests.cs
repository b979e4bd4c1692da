using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.EngineHost;

public class LooksTests : GameTest
{
    static Camera MainCamera() { var cam = Make<Camera>(); cam.tag = "MainCamera"; return cam; }
    static Material Mat() => new Material((Shader)null);
    static Gradient Ramp(Color from, Color to, float at = 1) =>
        new Gradient { colorKeys = new[] { new GradientColorKey(from, 0), new GradientColorKey(to, at) } };

    [Fact]
    public void ShadersWriteTheirPropertiesAndFadeAtTheirSpeed()
    {
        // Each case puts the material on an Image or on a MeshRenderer. dynamic lets the same
        // member names be set on every component type.
        foreach (var (type, onImage) in new[] { (typeof(ShaderSlider), true), (typeof(ShaderSlider), false), (typeof(ShaderImage), true),
                                                (typeof(ShaderWatercolor), false), (typeof(ShaderBackgroundStyle), false), (typeof(ShaderSliderWithGradient), false) })
        {
            var go = new GameObject();
            var mat = Mat();
            if (onImage) go.AddComponent<Image>().material = mat;
            else go.AddComponent<MeshRenderer>().sharedMaterial = mat;
            dynamic s = go.AddComponent(type);
            // The palette is set only on types that have a Palette field.
            type.GetField("Palette")?.SetValue(s, Ramp(Color.red, Color.blue, 0.6f));
            s.noiseScale = 7f; s.AnimSpeed = 3f; s.transitionSpeed = 2f;
            var sound = s.soundToFade = go.AddComponent<AudioSource>();
            int done = 0;
            s.whenTransitionIsDone.AddListener((UnityAction)(() => done++));
            s.Transition(true);
            Step(10);
            mat = go.GetComponent<Image>()?.material ?? go.GetComponent<Renderer>().sharedMaterial;
            // After 10 steps the material is 0.40 visible and the sound has faded to 0.60. Noise
            // scale and animation speed are passed through.
            Assert.Equal("0.40 0.60 7 3", FormattableString.Invariant($"{mat.GetFloat("_VisiblePixel"):0.00} {sound.volume:0.00} {mat.GetFloat("_NoiseScale")} {mat.GetFloat("_AnimationSpeed")}"));
            if (!type.Name.StartsWith("ShaderSlider"))
                Assert.Equal((new Color(0, 0, 1, 0.6f), true), (mat.GetColorArray("colorPalette")[1], mat.HasProperty("_Slider2")));
            Step(20);
            // Fully visible after 30 steps, with one done callback.
            Assert.Equal((1f, 1), (mat.GetFloat("_VisiblePixel"), done));
            s.Transition(false);
            Step(30);
            // Back to 0 with a second callback. Only ShaderImage leaves its Image disabled.
            Assert.Equal((0f, 2, type == typeof(ShaderImage)), (mat.GetFloat("_VisiblePixel"), done, go.GetComponent<Image>()?.enabled ?? false));
        }
    }

    [Fact]
    public void TransitionSliderShowsOnlyValuesOfZeroAndAbove()
    {
        var t = Make<TransitionSlider>();
        t.slider = Make<Slider>(); t.imageFill = Make<Image>();
        t.UpdateSlider(0.4f); t.UpdateSlider(-1);
        // -1 is stored, but the slider and the fill keep 0.4. Zero is shown.
        Assert.Equal((-1f, 0.4f, 0.4f), (t.sliderValue, t.slider.value, t.imageFill.fillAmount));
        t.UpdateSlider(0);
        Assert.Equal((0f, 0f), (t.slider.value, t.imageFill.fillAmount));
    }

    [Fact]
    public void ColorCompositionColoursAlongItsGradients()
    {
        var cam = MainCamera();
        var rs = new[] { Make<MeshRenderer>(), Make<MeshRenderer>() };
        foreach (var r in rs) r.sharedMaterial = Mat();
        Build(() =>
        {
            var c = Make<ColorComposition>();
            c.renderers.AddRange(rs);
            c.flatGradient = Ramp(Color.black, Color.white);
            c.lineGradient = Ramp(Color.red, Color.blue);
            c.monsterMaterial = Mat();
        });
        // The second of two renderers gets the middle of each gradient: grey, and half red, half
        // blue. The camera background becomes blue.
        Assert.Equal((Color.grey, new Color(0.5f, 0, 0.5f)), (rs[1].sharedMaterial.GetColor("_Color"), rs[1].sharedMaterial.GetColor("_LineColor")));
        Assert.Equal(Color.blue, cam.backgroundColor);
    }

    [Fact]
    public void OffsetScrollerScrollsAndRestoresWhenDisabled()
    {
        var r = Make<MeshRenderer>(); r.sharedMaterial = Mat();
        r.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(0.3f, 0.9f));
        var scroller = r.gameObject.AddComponent<OffsetScroller>(); scroller.scrollSpeed = 0.5f;
        Step(150);
        // After 150 steps the y offset has scrolled from 0.9 to 0.5, and x is unchanged.
        Assert.Equal("(0.30, 0.50)", r.sharedMaterial.GetTextureOffset("_MainTex").ToString());
        scroller.enabled = false;
        // Disabling the scroller puts the original offset back.
        Assert.Equal(new Vector2(0.3f, 0.9f), r.sharedMaterial.GetTextureOffset("_MainTex"));
    }

    [Fact]
    public void QualitySliderSavesAndDropsPostEffectsAtZero()
    {
        QualitySlider Launch(out PostProcessingBehaviour effects)
        {
            effects = MainCamera().gameObject.AddComponent<PostProcessingBehaviour>();
            var slider = Make<QualitySlider>();
            slider._slider = Make<Slider>(); slider._text = Make<Text>();
            slider._slider.onValueChanged.AddListener(slider.ValueChanged);
            Step();
            return slider;
        }
        PlayerPrefs.SetInt("qualitylevel", 2);
        var q = Launch(out var post);
        // The saved level 2 is applied on launch: the slider reads 2 of 5, the label "Medium",
        // post effects on.
        Assert.Equal((2, 2f, 5f, "Medium", true), (QualitySettings.GetQualityLevel(), q._slider.value, q._slider.maxValue, q._text.text, post.enabled));
        q._slider.value = 0;
        // Level 0 is saved, turns post effects off and shows "Very Low".
        Assert.Equal((0, false, "Very Low"), (PlayerPrefs.GetInt("qualitylevel"), post.enabled, q._text.text));
        // Resetting with the same data folder launches again with the saved preferences.
        Reset(DataFolder, typeof(BuilderManager).Assembly);
        q = Launch(out post);
        Assert.Equal((0, false), (QualitySettings.GetQualityLevel(), post.enabled));
        q._slider.value = 3;
        Assert.Equal((3, true), (QualitySettings.GetQualityLevel(), post.enabled));
    }

    [Fact]
    public void BackgroundCyclesAndFollowersTrackTheCamera()
    {
        var cam = MainCamera();
        var sprite = Sprite.Create(new Texture2D(1000, 100), new Rect(0, 0, 1000, 100), new Vector2(0.5f, 0.5f));
        var cycle = Make<SpriteCycleParallax>().GetComponent<SpriteCycle>();
        cycle.GetComponent<SpriteCycleParallax>().factor = new Vector2(0.5f, 0.25f);
        cycle.offset = 0.1f;
        for (int i = 0; i < 3; i++) { var r = Make<SpriteRenderer>(); r.sprite = sprite; cycle.spriteRenderers.Add(r); }
        var follow = Make<Follow>();
        follow.target = cam.transform; follow.offset = Vector3.forward;
        var lerp = Make<SmoothLerpToCameraCenter>();
        float[] Xs() => cycle.spriteRenderers.ConvertAll(r => r.transform.localPosition.x).ToArray();
        cam.transform.position = new Vector3(-50, 4, 0); Step();
        Assert.Equal(new[] { 2f, 12f, -8f }, Xs());
        // Three copies sit 10 apart, with one moved to the other side. The y value is the camera's
        // 4 times the 0.25 factor.
        Assert.Equal(1, cycle.transform.localPosition.y);
        // The follower sits at the camera plus its forward offset.
        Assert.Equal(new Vector3(-50, 4, 1), follow.transform.position);
        Assert.Equal("(-1.00, 0.08, 0.00)", lerp.transform.position.ToString());
        cam.transform.position = new Vector3(50, 0, 0); Step();
        // With the camera 100 to the right, the copies rearrange to 22, 2, 12.
        Assert.Equal(new[] { 22f, 2f, 12f }, Xs());
    }
}
