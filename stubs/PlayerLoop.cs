// Stand-in for the Unity engine: the frame loop, coroutines, time, scene loading and the console.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The engine player's frame: starts, fixed updates, the physics step, updates, coroutines,
    /// late updates and deferred destroys, in the engine's order. The host runs it frame by frame.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly Dictionary<(System.Type, string), MethodInfo> messages = new Dictionary<(System.Type, string), MethodInfo>();
        private static bool loading;
        private static string pendingScene;

        /// <summary>
        /// Set by the host: builds the named scene's objects, as the engine loads a scene file.
        /// </summary>
        public static System.Action<string> buildScene;
        public static string sceneName { get; private set; }

        public static void LoadScene(string name)
        {
            foreach (GameObject g in objects.ToList())
            {
                DestroyNow(g);
            }
            coroutines.Clear();
            pendingDestroys.Clear();
            Physics.Clear();
            sceneName = name;
            loading = true;
            buildScene(name);
            loading = false;
            foreach (GameObject g in objects.Where(o => o.transform.parent is null).ToList())
            {
                if (g.activeInHierarchy)
                {
                    Activate(g);
                }
            }
        }

        internal static void RequestScene(string name)
        {
            pendingScene = name;
        }

        public static void RunFrame()
        {
            Time.frameCount++;
            // Every frame here lasts exactly one fixed step of 0.02 s times timeScale, so
            // FixedUpdate and the physics step run once per frame, unlike Unity, where deltaTime
            // is the measured frame time and a frame may hold zero, one or several fixed steps.
            Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
            Time.timeAsDouble += Time.deltaTime;
            InputSystem.InputSystem.Update();
            if (Time.timeScale > 0)
            {
                Send("FixedUpdate");
                RunStarts();
                Physics.Step();
                Resume(c => c.wait is WaitForFixedUpdate);
            }
            Send("Update");
            Resume(c => c.frame < Time.frameCount && !(c.wait is WaitForFixedUpdate || c.wait is WaitForEndOfFrame)
                && (!(c.wait is WaitForSeconds) || Time.timeAsDouble >= c.until - 1e-6));
            Send("LateUpdate");
            Resume(c => c.wait is WaitForEndOfFrame);
            foreach (Object o in pendingDestroys.ToList())
            {
                DestroyNow(o);
            }
            pendingDestroys.Clear();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        /// <summary>
        /// Runs Awake on the components of a newly active hierarchy and starts its play-on-awake sounds.
        /// </summary>
        internal static void Activate(GameObject g)
        {
            if (loading)
            {
                return;
            }
            foreach (Component c in g.AllComponents().ToList())
            {
                Wake(c);
            }
            foreach (Transform child in g.transform.Children())
            {
                if (child.gameObject.activeSelf)
                {
                    Activate(child.gameObject);
                }
            }
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour b)
            {
                behaviours.Add(b);
            }
            if (!loading && c.gameObject.activeInHierarchy)
            {
                Wake(c);
            }
        }

        private static void Wake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken)
            {
                b.awoken = true;
                Invoke(b, "Awake");
            }
            if (c is AudioSource source && source.enabled && source.playOnAwake)
            {
                source.Play();
            }
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (!b.started && b.awoken && Object.Alive(b) && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Invoke(b, "Start");
                }
            }
        }

        private static void Send(string message)
        {
            RunStarts();
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (b.started && Object.Alive(b) && b.enabled && b.gameObject.activeInHierarchy)
                {
                    Invoke(b, message);
                }
            }
        }

        /// <summary>
        /// Calls a message method found by name on the class or a base class, whatever its access;
        /// one that returns IEnumerator runs as a coroutine. An exception is printed and the frame goes on.
        /// </summary>
        internal static void Invoke(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo method = FindMessage(b.GetType(), message, args.Length);
            if (method == null)
            {
                return;
            }
            try
            {
                if (method.Invoke(b, args) is IEnumerator routine)
                {
                    StartCoroutine(b, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private static MethodInfo FindMessage(System.Type type, string message, int argCount)
        {
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (System.Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(flags).FirstOrDefault(m => m.Name == message && m.GetParameters().Length == argCount);
                }
                messages[(type, message)] = method;
            }
            return method;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            if (Step(c))
            {
                coroutines.Add(c);
            }
            return c;
        }

        /// <summary>
        /// Runs a coroutine to its next yield; false once it has ended.
        /// </summary>
        private static bool Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    return false;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            c.wait = c.routine.Current;
            c.frame = Time.frameCount;
            if (c.wait is WaitForSeconds w)
            {
                c.until = Time.timeAsDouble + w.seconds;
            }
            return true;
        }

        /// <summary>
        /// Resumes the coroutines that were waiting before this point and whose wait is over.
        /// Coroutines stop with their script, or once its object is inactive.
        /// </summary>
        private static void Resume(System.Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.stopped || !Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(c);
                }
                else if (ready(c) && !Step(c))
                {
                    coroutines.Remove(c);
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj is not null && !pendingDestroys.Contains(obj))
            {
                pendingDestroys.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj is GameObject g)
            {
                foreach (Transform child in g.transform.Children())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in g.AllComponents().ToList())
                {
                    DestroyNow(c);
                }
                g.transform.parent = null;
                objects.Remove(g);
                g.MarkDestroyed();
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    behaviours.Remove(b);
                }
                if (!(c is Transform))
                {
                    c.gameObject.RemoveComponent(c);
                }
                c.MarkDestroyed();
            }
        }
    }

    /// <summary>
    /// Copies objects the way the engine serializes them: the fields it would save, with
    /// references inside the copied hierarchy pointing at the copies.
    /// </summary>
    internal static class Serializer
    {
        private static readonly Dictionary<System.Type, FieldInfo[]> fieldCache = new Dictionary<System.Type, FieldInfo[]>();

        /// <summary>
        /// The clone is built inactive; the caller activates it once it is placed.
        /// </summary>
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CopyTree(original, map);
            clone.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component source)
                {
                    foreach (FieldInfo f in Fields(source.GetType()))
                    {
                        f.SetValue(pair.Value, Copy(f.GetValue(source), map));
                    }
                }
            }
            return clone;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.SetActive(false);
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.AllComponents().Skip(1))
            {
                map[c] = copy.AddComponent(c.GetType());
            }
            foreach (Transform child in source.transform.Children())
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parent = copy.transform;
                childCopy.SetActive(child.gameObject.activeSelf);
            }
            return copy;
        }

        private static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                case string:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case System.Array array:
                    System.Array newArray = System.Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(Copy(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list:
                    IList newList = (IList)System.Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(Copy(item, map));
                    }
                    return newList;
            }
            if (value.GetType().IsValueType)
            {
                return value;
            }
            object copy = System.Activator.CreateInstance(value.GetType(), true);
            foreach (FieldInfo f in Fields(value.GetType()))
            {
                f.SetValue(copy, Copy(f.GetValue(value), map));
            }
            return copy;
        }

        /// <summary>
        /// A new component's saved arrays, lists, strings and serializable classes start empty,
        /// never null, as after a scene loads.
        /// </summary>
        internal static void SetDefaults(Component component)
        {
            foreach (FieldInfo f in Fields(component.GetType()))
            {
                System.Type t = f.FieldType;
                if (f.GetValue(component) != null || t.IsValueType || typeof(Object).IsAssignableFrom(t))
                {
                    continue;
                }
                if (t.IsArray)
                {
                    f.SetValue(component, System.Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t == typeof(string))
                {
                    f.SetValue(component, "");
                }
                else
                {
                    f.SetValue(component, System.Activator.CreateInstance(t, true));
                }
            }
        }

        /// <summary>
        /// The saved fields: public or [SerializeField], not [NonSerialized], of a type the engine saves.
        /// </summary>
        private static FieldInfo[] Fields(System.Type type)
        {
            if (!fieldCache.TryGetValue(type, out FieldInfo[] fields))
            {
                List<FieldInfo> found = new List<FieldInfo>();
                BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (System.Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    found.AddRange(t.GetFields(flags).Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        && !f.IsDefined(typeof(System.NonSerializedAttribute)) && !f.IsInitOnly && Saved(f.FieldType)));
                }
                fields = found.ToArray();
                fieldCache[type] = fields;
            }
            return fields;
        }

        private static bool Saved(System.Type t)
        {
            if (t.IsArray)
            {
                return Saved(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Saved(t.GetGenericArguments()[0]);
            }
            // Arrays and lists are checked only by their element type, so a jagged array or a list
            // of lists counts as saved in this stub, unlike Unity, which does not serialize nested
            // arrays or lists.
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsDefined(typeof(System.SerializableAttribute), false) && t.Assembly != typeof(object).Assembly);
        }
    }

    /// <summary>
    /// What a coroutine may yield to wait.
    /// </summary>
    public class YieldInstruction
    {
    }

    /// <summary>
    /// A running coroutine.
    /// </summary>
    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal double until;
        internal bool stopped;
    }

    /// <summary>
    /// Waits the given seconds of scaled time.
    /// </summary>
    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Waits until after the next physics step.
    /// </summary>
    public class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>
    /// Waits until the end of the frame.
    /// </summary>
    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Frame time: a frame is 0.02 s, scaled by timeScale.
    /// </summary>
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime
        {
            // Fixed at 0.02 s in this stub and cannot be set, unlike Unity, where fixedDeltaTime
            // has this default but is writable.
            get { return 0.02f; }
        }
        public static double timeAsDouble { get; internal set; }
        public static float time
        {
            get { return (float)timeAsDouble; }
        }
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// The console.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }

        public static void LogException(System.Exception exception)
        {
            System.Console.WriteLine(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
        }
    }

    /// <summary>
    /// The running program.
    /// </summary>
    public static class Application
    {
        public static event System.Action quitting;

        public static void Quit()
        {
            // Quit here only raises quitting and the process keeps running, unlike a Unity player,
            // which shuts down.
            quitting?.Invoke();
        }
    }
}
