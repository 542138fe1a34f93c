// Stand-in for the Unity engine: rendering, camera, animation, audio, saved preferences and attributes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Colours by property name.
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(string name)
        {
            this.name = name;
        }

        public void SetColor(string propertyName, Color color)
        {
            colors[propertyName] = color;
        }
    }

    /// <summary>
    /// Draws its object with a material; nothing is drawn here.
    /// </summary>
    public class Renderer : Component
    {
        [SerializeField] private Material rendererMaterial;

        public Material material { get { return rendererMaterial; } set { rendererMaterial = value; } }
    }

    /// <summary>
    /// A renderer that leaves a trail.
    /// </summary>
    public class TrailRenderer : Renderer
    {
    }

    /// <summary>
    /// The screen's size in pixels.
    /// </summary>
    public static class Screen
    {
        public static int width
        {
            get { return 800; }
        }

        public static int height
        {
            get { return 600; }
        }
    }

    /// <summary>
    /// A pinhole camera looking along its forward axis; screen points are in pixels with their z
    /// the distance in front of the camera.
    /// </summary>
    public class Camera : Behaviour
    {
        private const float verticalFieldOfView = 60f;

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled); }
        }

        private static float FocalLength()
        {
            return Screen.height / 2f / Mathf.Tan(verticalFieldOfView * Mathf.Deg2Rad / 2f);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float scale = FocalLength() / local.z;
            return new Vector3(Screen.width / 2f + local.x * scale, Screen.height / 2f + local.y * scale, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float scale = position.z / FocalLength();
            Vector3 local = new Vector3((position.x - Screen.width / 2f) * scale, (position.y - Screen.height / 2f) * scale, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    /// <summary>
    /// The mouse cursor.
    /// </summary>
    public static class Cursor
    {
        public static bool visible = true;
    }

    /// <summary>
    /// Fades a group of UI objects together.
    /// </summary>
    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float groupAlpha = 1f;

        public float alpha { get { return groupAlpha; } set { groupAlpha = value; } }
    }

    /// <summary>
    /// Holds the animation parameters that the scripts set; a trigger reads as true once set.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public void SetFloat(string name, float value)
        {
            parameters[name] = value;
        }

        public float GetFloat(string name)
        {
            return parameters.TryGetValue(name, out float value) ? value : 0f;
        }

        public void SetTrigger(string name)
        {
            parameters[name] = 1f;
        }

        public bool GetBool(string name)
        {
            return GetFloat(name) != 0f;
        }
    }

    /// <summary>
    /// A sound of a given length.
    /// </summary>
    public class AudioClip : Object
    {
        private float seconds;

        public float length
        {
            get { return seconds; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, seconds = (float)lengthSamples / frequency };
        }
    }

    /// <summary>
    /// Plays a clip: it is playing from Play until the clip's length has passed, or always while
    /// looping. A play-on-awake source starts when it is enabled on an active object.
    /// </summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip sourceClip;
        [SerializeField] private float sourceVolume = 1f;
        [SerializeField] private float sourcePitch = 1f;
        [SerializeField] private bool looping;
        [SerializeField] private bool startOnAwake = true;
        private bool started;
        private float startTime;

        public AudioClip clip { get { return sourceClip; } set { sourceClip = value; } }
        public float volume { get { return sourceVolume; } set { sourceVolume = Mathf.Clamp01(value); } }
        public float pitch { get { return sourcePitch; } set { sourcePitch = value; } }
        public bool loop { get { return looping; } set { looping = value; } }
        public bool playOnAwake { get { return startOnAwake; } set { startOnAwake = value; } }

        public bool isPlaying
        {
            get
            {
                return started && enabled && gameObject.activeInHierarchy && (looping || Time.time < startTime + sourceClip.length);
            }
        }

        public void Play()
        {
            if (enabled && gameObject.activeInHierarchy && sourceClip is not null)
            {
                started = true;
                startTime = Time.time;
            }
        }

        public void Stop()
        {
            started = false;
        }

        internal override void OnEnabled()
        {
            if (startOnAwake && gameObject.activeInHierarchy)
            {
                Play();
            }
        }
    }

    /// <summary>
    /// Saved preferences, kept in memory.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            ints[key] = value;
        }
    }

    /// <summary>
    /// Saves a non-public field.
    /// </summary>
    public class SerializeField : System.Attribute
    {
    }

    /// <summary>
    /// Hides a saved field from the inspector.
    /// </summary>
    public class HideInInspector : System.Attribute
    {
    }

    /// <summary>
    /// An inspector heading.
    /// </summary>
    public class HeaderAttribute : System.Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    /// <summary>
    /// An inspector slider's range.
    /// </summary>
    public class RangeAttribute : System.Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    /// <summary>
    /// An inspector list without reordering.
    /// </summary>
    public class NonReorderable : System.Attribute
    {
    }
}
