// Stand-in for the Unity engine: sphere colliders, bodies, queries, trigger messages and layers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A collision shape. Its properties are the only state a copy of it needs.
    /// </summary>
    public class Collider : Component
    {
        [SerializeField] private bool colliderEnabled = true;
        [SerializeField] private bool trigger;

        public bool enabled { get { return colliderEnabled; } set { colliderEnabled = value; } }
        public bool isTrigger { get { return trigger; } set { trigger = value; } }

        internal virtual float WorldRadius()
        {
            return 0;
        }
    }

    /// <summary>
    /// A sphere around the object's position, its radius scaled by the object's largest scale.
    /// </summary>
    public class SphereCollider : Collider
    {
        [SerializeField] private float sphereRadius = 0.5f;

        public float radius { get { return sphereRadius; } set { sphereRadius = value; } }

        internal override float WorldRadius()
        {
            Vector3 s = transform.lossyScale;
            return sphereRadius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }
    }

    /// <summary>
    /// Moves the object it is on; it collides as a sphere of its radius.
    /// </summary>
    public class CharacterController : SphereCollider
    {
        public void Move(Vector3 motion)
        {
            transform.position += motion;
        }
    }

    /// <summary>
    /// How AddForce changes a body's velocity.
    /// </summary>
    public enum ForceMode
    {
        VelocityChange
    }

    /// <summary>
    /// A body: moved at once by MovePosition and MoveRotation, or by its velocity each physics step
    /// when it is not kinematic. There is no gravity.
    /// </summary>
    public class Rigidbody : Component
    {
        [SerializeField] private bool kinematic;
        private Vector3 bodyVelocity;

        public bool isKinematic
        {
            get { return kinematic; }
            set
            {
                kinematic = value;
                if (value)
                {
                    bodyVelocity = Vector3.zero;
                }
            }
        }

        public Vector3 velocity
        {
            get { return bodyVelocity; }
        }

        public Vector3 position
        {
            get { return transform.position; }
        }

        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        public void MoveRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            bodyVelocity += force;
        }
    }

    /// <summary>
    /// What a ray or sphere cast hit.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        public Transform transform
        {
            get { return collider.transform; }
        }
    }

    /// <summary>
    /// Queries over the live colliders, and the step that moves bodies and sends trigger messages.
    /// Queries include triggers; colliders already overlapping a cast's start are not hit.
    /// </summary>
    public static class Physics
    {
        private static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        private static List<Collider> Live(int layerMask = -1)
        {
            return PlayerLoop.objects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToList();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Live(layerMask).Where(c => Vector3.Distance(position, c.transform.position) <= radius + c.WorldRadius()).ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return SphereCast(origin, 0, direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            direction = direction.normalized;
            foreach (Collider c in Live(layerMask))
            {
                // Distance along the ray at which the cast sphere first touches the collider's sphere.
                float reach = radius + c.WorldRadius();
                Vector3 toCentre = c.transform.position - origin;
                float along = Vector3.Dot(toCentre, direction);
                float gap = reach * reach - (toCentre.sqrMagnitude - along * along);
                if (toCentre.magnitude <= reach || direction == Vector3.zero || gap < 0)
                {
                    continue;
                }
                float distance = along - Mathf.Sqrt(gap);
                if (distance >= 0 && distance <= maxDistance && distance < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { collider = c, distance = distance, point = origin + direction * distance };
                }
            }
            return hitInfo.collider is not null;
        }

        internal static void Clear()
        {
            contacts.Clear();
        }

        /// <summary>
        /// Pairs on the same root move as one body and do not touch; a pair touches when one of
        /// them is a trigger and their spheres overlap.
        /// </summary>
        internal static void Step()
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (!body.isKinematic)
                {
                    body.transform.position += body.velocity * Time.fixedDeltaTime;
                }
            }
            List<Collider> live = Live();
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i];
                    Collider b = live[j];
                    if ((a.isTrigger || b.isTrigger) && a.transform.root != b.transform.root
                        && Vector3.Distance(a.transform.position, b.transform.position) < a.WorldRadius() + b.WorldRadius())
                    {
                        touching.Add((a, b));
                    }
                }
            }
            foreach ((Collider a, Collider b) in touching)
            {
                Tell(a, b, contacts.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            // A collider that was destroyed or switched off leaves without a message.
            foreach ((Collider a, Collider b) in contacts)
            {
                if (!touching.Contains((a, b)) && live.Contains(a) && live.Contains(b))
                {
                    Tell(a, b, "OnTriggerExit");
                }
            }
            contacts = touching;
        }

        private static void Tell(Collider a, Collider b, string message)
        {
            TellOne(a, b, message);
            TellOne(b, a, message);
        }

        /// <summary>
        /// Sends the message to the enabled scripts on one collider's object, about the other collider.
        /// </summary>
        private static void TellOne(Collider receiver, Collider other, string message)
        {
            foreach (MonoBehaviour m in receiver.GetComponents<MonoBehaviour>())
            {
                if (Object.Alive(m) && m.enabled)
                {
                    PlayerLoop.Invoke(m, message, other);
                }
            }
        }
    }

    /// <summary>
    /// A set of layers as bits; layer names come from the project's settings, which the host sets.
    /// </summary>
    public struct LayerMask
    {
        private static readonly string[] layerNames = new string[32];
        [SerializeField] private int mask;

        public int value { get { return mask; } set { mask = value; } }

        public static implicit operator int(LayerMask layerMask)
        {
            return layerMask.mask;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { mask = value };
        }

        public static void SetLayerName(int layer, string name)
        {
            layerNames[layer] = name;
        }

        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : System.Array.IndexOf(layerNames, layerName);
        }

        public static int GetMask(params string[] names)
        {
            return names.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
        }
    }
}
