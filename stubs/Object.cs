// Stand-in for the Unity engine: objects, game objects, components and their hierarchy.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns; once destroyed it compares equal to null.
    /// </summary>
    public class Object
    {
        private string objectName;
        private bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        internal void MarkDestroyed()
        {
            destroyed = true;
        }

        internal static bool Alive(Object o)
        {
            return o is not null && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = Serializer.Clone(original);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.SetActive(original.activeSelf);
            return clone;
        }

        /// <summary>
        /// The clone keeps its local position, rotation and scale under the new parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject clone = Serializer.Clone(original);
            clone.transform.parent = parent;
            clone.SetActive(original.activeSelf);
            return clone;
        }

        public static void Destroy(Object obj)
        {
            PlayerLoop.Destroy(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Finds components on active objects only, as the engine does, so templates kept under an
        /// inactive object are never found.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return PlayerLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
    }

    /// <summary>
    /// A named object in the scene with a transform and a list of components.
    /// </summary>
    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        private bool active = true;

        public int layer;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            Transform t = new Transform();
            t.Attach(this);
            components.Add(t);
            PlayerLoop.objects.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            active = value;
            // Only a change from inactive to active is passed on here; in Unity, an object that
            // becomes inactive also sends OnDisable to its scripts, and this setter passes no such
            // change on.
            if (!wasActive && activeInHierarchy)
            {
                PlayerLoop.Activate(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(System.Type type)
        {
            Component component = (Component)System.Activator.CreateInstance(type, true);
            component.Attach(this);
            Serializer.SetDefaults(component);
            components.Add(component);
            PlayerLoop.Added(component);
            return component;
        }

        internal void RemoveComponent(Component component)
        {
            components.Remove(component);
        }

        internal List<Component> AllComponents()
        {
            return components;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t is not null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>
        /// Searches this object and its descendants, skipping inactive ones.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            if (activeInHierarchy)
            {
                found.AddRange(GetComponents<T>());
                foreach (Transform child in transform.Children())
                {
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>());
                }
            }
            return found.ToArray();
        }

        public static GameObject Find(string name)
        {
            // Only an exact name match is found here, while Unity's Find also accepts a path with
            // slashes and follows it down the hierarchy.
            return PlayerLoop.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    /// <summary>
    /// Something attached to a game object.
    /// </summary>
    public class Component : Object
    {
        private GameObject owner;

        internal void Attach(GameObject gameObject)
        {
            owner = gameObject;
        }

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public bool TryGetComponent<T>(out T component)
        {
            return owner.TryGetComponent(out component);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>();
        }
    }

    /// <summary>
    /// A component that can be switched on and off.
    /// </summary>
    public class Behaviour : Component
    {
        [SerializeField] private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                bool wasEnabled = isEnabled;
                isEnabled = value;
                if (value && !wasEnabled)
                {
                    OnEnabled();
                }
            }
        }

        internal virtual void OnEnabled()
        {
        }
    }

    /// <summary>
    /// A script: the frame loop sends it its messages by name and runs its coroutines.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return PlayerLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.stopped = true;
            }
        }
    }

    /// <summary>
    /// Position, rotation and scale, relative to the parent.
    /// </summary>
    public class Transform : Component
    {
        [SerializeField] private Vector3 localPos;
        [SerializeField] private Quaternion localRot = Quaternion.identity;
        [SerializeField] private Vector3 localScl = Vector3.one;
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        public Vector3 position
        {
            get { return parentTransform is null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform is null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform is null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform is null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        /// <summary>
        /// Setting the parent keeps the local values, so the child sits where its local position puts it.
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            // Unity's parent setter keeps the world position, rotation and scale and changes the
            // local values to match, so a transform that is re-parented here can move on screen
            // where it would stay put in Unity.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Transform root
        {
            get { return parentTransform is null ? this : parentTransform.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        internal List<Transform> Children()
        {
            return children.ToList();
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 scale = lossyScale;
            Vector3 p = Quaternion.Inverse(rotation) * (point - position);
            return new Vector3(Divide(p.x, scale.x), Divide(p.y, scale.y), Divide(p.z, scale.z));
        }

        private static float Divide(float value, float scale)
        {
            return scale == 0 ? 0 : value / scale;
        }

        /// <summary>
        /// Turns about an axis given in local space.
        /// </summary>
        public void Rotate(Vector3 axis, float angle)
        {
            localRot = localRot * Quaternion.AngleAxis(angle, axis);
        }
    }
}
