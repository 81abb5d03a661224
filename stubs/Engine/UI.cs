// Stand-in for the engine's UI widgets (UnityEngine.UI): state holders, nothing drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>A clickable button; Host.Click invokes onClick when interactable.</summary>
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();
        public bool interactable = true;
    }

    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class AspectRatioFitter : MonoBehaviour
    {
        public float aspectRatio = 1f;
    }
}
