/*
 * Mirrors one value onto both a Slider and an Image fill amount, through the sliderValue property
 * or UpdateSlider.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransitionSlider : MonoBehaviour
{
    public Image imageFill;
    public Slider slider;

    private float _sliderValue;
    public float sliderValue
    {
        get { return _sliderValue; }
        set
        {
            _sliderValue = value;
            // Negative values are stored, but both UI elements keep their last value.
            if (value >= 0)
            {
                slider.value = value;
                imageFill.fillAmount = value;
            }
        }
    }

    public void UpdateSlider(float value)
    {
        sliderValue = value;
    }
}
