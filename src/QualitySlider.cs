using UnityEngine.PostProcessing;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// GameController object class.
/// Controls the performance. For web and mobile
/// </summary>
public class QualitySlider : MonoBehaviour
{
    /// <summary>
    /// The slider in charge.
    /// </summary>
    public Slider _slider;
    /// <summary>
    /// The text in charge.
    /// </summary>
    public Text _text;

    /// <summary>
    /// The saved level is applied before the slider is set up, so a stored choice overrides the
    /// project's default quality level.
    /// </summary>
    private void Start()
    {
        //check if it has quallieti in the. player pref
        ValueChanged(PlayerPrefs.GetInt("qualitylevel", QualitySettings.GetQualityLevel()));
        
        _slider.wholeNumbers = true;
        // Slider range is 0 to the last quality index, so every value maps to an entry in
        // QualitySettings.names.
        _slider.maxValue = QualitySettings.names.Length - 1;
        _slider.value = QualitySettings.GetQualityLevel();
        _text.text = QualitySettings.names[QualitySettings.GetQualityLevel()];

        Camera.main.GetComponent<PostProcessingBehaviour>().enabled = PlayerPrefs.GetInt("usePostEffects", 1) != 0;
        
    }

    /// <summary>
    /// Values the changed.
    /// </summary>
    /// <param name="value">Value.</param>
    public void ValueChanged(float value)
    {
        // Truncates the slider value; wholeNumbers keeps it integral once set up.
        int level = (int)value;
        // The second argument also applies expensive changes such as anti-aliasing immediately.
        QualitySettings.SetQualityLevel(level, true);
        PlayerPrefs.SetInt("qualitylevel", level);
        _text.text = QualitySettings.names[level];

        // Level 0 turns post effects off; any other level turns them back on, and the flag stored
        // in PlayerPrefs keeps them from being toggled twice.
        if (level == 0)
        {
            if (PlayerPrefs.GetInt("usePostEffects", 1) != 0)
            {
                //turn off post effects
                PlayerPrefs.SetInt("usePostEffects", 0);
                // Requires a main camera carrying a PostProcessingBehaviour.
                Camera.main.GetComponent<PostProcessingBehaviour>().enabled = (false);
            }
        }
        else if (PlayerPrefs.GetInt("usePostEffects", 1) == 0)
        {
            //enable post effects
            PlayerPrefs.SetInt("usePostEffects", 1);
            Camera.main.GetComponent<PostProcessingBehaviour>().enabled = (true);

        }
    }
}
