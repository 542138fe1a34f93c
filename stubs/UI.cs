// Stand-in for the Unity engine: the UI elements, text and scene loading that the scripts use.
namespace UnityEngine.UI
{
    /// <summary>
    /// A slider's value.
    /// </summary>
    public class Slider : Behaviour
    {
        [SerializeField] private float sliderValue;

        public float value { get { return sliderValue; } set { sliderValue = value; } }
    }

    /// <summary>
    /// A button: a click reaches its listeners only while it is interactable and shown.
    /// </summary>
    public class Button : Behaviour
    {
        [SerializeField] private bool isInteractable = true;

        public bool interactable { get { return isInteractable; } set { isInteractable = value; } }

        public event System.Action onClick;

        public void Click()
        {
            if (isInteractable && enabled && gameObject.activeInHierarchy)
            {
                onClick?.Invoke();
            }
        }
    }

    /// <summary>
    /// An image tinted by a colour.
    /// </summary>
    public class RawImage : Behaviour
    {
        [SerializeField] private Color imageColor = Color.white;

        public Color color { get { return imageColor; } set { imageColor = value; } }
    }
}

namespace TMPro
{
    /// <summary>
    /// A UI text.
    /// </summary>
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        [UnityEngine.SerializeField] private string shownText = "";

        public string text { get { return shownText; } set { shownText = value; } }
    }
}

namespace UnityEngine.UIElements
{
    /// <summary>
    /// An element of the retained-mode UI; the scripts only import its namespace.
    /// </summary>
    public class VisualElement
    {
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Loads a scene at the end of the frame: the current scene's objects are destroyed and the
    /// host builds the new one.
    /// </summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            PlayerLoop.RequestScene(sceneName);
        }
    }
}
