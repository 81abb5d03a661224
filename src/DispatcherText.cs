/// <summary>
/// Plain data holder that pairs a text string with a float duration.
/// </summary>
public class DispatcherText
{
    public string Text;
    public float Duration;
}
