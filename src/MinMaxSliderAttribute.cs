/// A simple PropertyAttribute, which allows for a custom min-max slider in the
/// inspector. Default UnityEditor behaviour is having separate fields,
/// while a regular slider just has one value to obtain.
public class MinMaxSliderAttribute : UnityEngine.PropertyAttribute
{
    public readonly float max;
    public readonly float min;
    /// <summary>
    /// Both bounds are stored as given; the decorated Vector2 field is read as x for the lower and
    /// y for the upper value.
    /// </summary>
    public MinMaxSliderAttribute(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}
