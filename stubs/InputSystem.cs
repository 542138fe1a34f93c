// Stand-in for the Unity engine's Input System: actions, bindings and control schemes read
// control values that the host program sets the way a device would.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Current value of every control, the device used last, the enabled actions and the known
    /// control schemes.
    /// </summary>
    public static class InputSystem
    {
        private static readonly Dictionary<string, Vector2> values =
            new Dictionary<string, Vector2>(System.StringComparer.OrdinalIgnoreCase);
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();
        internal static readonly List<InputControlScheme> schemes = new List<InputControlScheme>();
        internal static string lastDevice = "<Keyboard>";

        // A pressed button is set with (1, 0), a stick or the mouse position with its vector.
        public static void SetControl(string path, Vector2 value)
        {
            values[path] = value;
            if (value.x != 0f || value.y != 0f)
            {
                int slash = path.IndexOf('/');
                lastDevice = slash < 0 ? path : path.Substring(0, slash);
            }
        }

        public static void ReleaseControl(string path)
        {
            values.Remove(path);
        }

        internal static Vector2 GetControl(string path)
        {
            return values.TryGetValue(path, out Vector2 value) ? value : new Vector2(0f, 0f);
        }

        internal static void Update()
        {
            enabledActions.ForEach(action => action.UpdateState());
        }
    }

    /// <summary>
    /// A named input whose value is that of its binding with the largest magnitude.
    /// </summary>
    public class InputAction
    {
        /// <summary>
        /// A plain binding (path set) or a composite (composite and its parts set).
        /// </summary>
        internal class Binding
        {
            public string path;
            public string composite;
            public readonly Dictionary<string, string> parts =
                new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

            public Vector2 Value()
            {
                if (composite == null)
                {
                    return InputSystem.GetControl(path);
                }
                if (composite == "1DAxis")
                {
                    return new Vector2(Part("Positive") - Part("Negative"), 0f);
                }
                Vector2 value = new Vector2(Part("Right") - Part("Left"),
                    Part("Up") - Part("Down"));
                return value.magnitude > 1f ? value.normalized : value;
            }

            private float Part(string part)
            {
                return parts.TryGetValue(part, out string partPath)
                    ? InputSystem.GetControl(partPath).magnitude : 0f;
            }
        }

        public readonly string name;
        private readonly List<Binding> bindings = new List<Binding>();
        private bool enabled;
        private bool actuated;
        private int performedFrame = -1;

        public InputAction(string name = null)
        {
            this.name = name;
        }

        public void AddBinding(string path)
        {
            bindings.Add(new Binding { path = path });
        }

        public CompositeSyntax AddCompositeBinding(string composite)
        {
            Binding binding = new Binding { composite = composite };
            bindings.Add(binding);
            return new CompositeSyntax { binding = binding };
        }

        public void Enable()
        {
            if (!enabled)
            {
                enabled = true;
                InputSystem.enabledActions.Add(this);
            }
        }

        public T ReadValue<T>() where T : struct
        {
            // Only Vector2 and float (the x) are read; any other type fails the cast.
            return (T)(typeof(T) == typeof(float) ? (object)Value().x : Value());
        }

        public bool IsPressed()
        {
            // 0.5 is the press point: the magnitude at which a control counts as actuated.
            return Value().magnitude >= 0.5f;
        }

        public bool WasPerformedThisFrame()
        {
            return enabled && performedFrame == Time.frameCount;
        }

        internal void UpdateState()
        {
            bool now = IsPressed();
            if (now && !actuated)
            {
                performedFrame = Time.frameCount;
            }
            actuated = now;
        }

        private Vector2 Value()
        {
            Vector2 best = new Vector2(0f, 0f);
            foreach (Binding binding in bindings)
            {
                Vector2 value = binding.Value();
                // A disabled action reads zero.
                if (enabled && value.magnitude > best.magnitude)
                {
                    best = value;
                }
            }
            return best;
        }
    }

    /// <summary>
    /// Adds the parts of a composite binding, in chained calls.
    /// </summary>
    public struct CompositeSyntax
    {
        internal InputAction.Binding binding;

        public CompositeSyntax With(string part, string path)
        {
            binding.parts[part] = path;
            return this;
        }
    }

    /// <summary>
    /// A named set of devices; constructing one makes it known to the player input component.
    /// </summary>
    public struct InputControlScheme
    {
        public readonly string name;
        internal readonly string[] devices;

        public InputControlScheme(string name, params string[] devices)
        {
            this.name = name;
            this.devices = devices;
            if (!InputSystem.schemes.Exists(scheme => scheme.name == name))
            {
                InputSystem.schemes.Add(this);
            }
        }
    }

    /// <summary>
    /// Reports which known control scheme the device used last belongs to.
    /// </summary>
    public class PlayerInput : MonoBehaviour
    {
        // Find gives the default scheme, whose name is null, when none matches.
        public string currentControlScheme => InputSystem.schemes.Find(scheme =>
            System.Array.Exists(scheme.devices, device => string.Equals(device,
                InputSystem.lastDevice, System.StringComparison.OrdinalIgnoreCase))).name;
    }
}
