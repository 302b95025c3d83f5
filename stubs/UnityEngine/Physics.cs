// A stand-in for the Unity engine, written for this project: plain physics. Colliders are their world
// bounding boxes (from their mesh or size, through the transform); rays hit those boxes nearest first,
// honouring layer masks; overlapping pairs with a trigger get OnTriggerEnter, OnTriggerStay and
// OnTriggerExit once a step.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct RaycastHit
    {
        Collider m_Collider;
        float m_Distance;

        internal RaycastHit(Collider collider, float distance)
        {
            m_Collider = collider;
            m_Distance = distance;
        }

        public Collider collider
        {
            get { return m_Collider; }
        }

        public float distance
        {
            get { return m_Distance; }
            set { m_Distance = value; }
        }
    }

    public class Collider : Component
    {
        bool m_Enabled = true;
        bool m_IsTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        /// <summary>
        /// The world axis-aligned box; empty while disabled, inactive or without a shape.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 min, max;
                if (!m_Enabled || !gameObject.activeInHierarchy || !TryGetWorldBox(out min, out max))
                    return new Bounds(Vector3.zero, Vector3.zero);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        /// <summary>
        /// The ray against this collider's world box alone; a ray starting inside does not hit.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 min, max;
            if (!m_Enabled || !gameObject.activeInHierarchy || !TryGetWorldBox(out min, out max))
                return false;

            float distance;
            if (!Physics.RayBox(ray, min, max, maxDistance, out distance))
                return false;
            hitInfo = new RaycastHit(this, distance);
            return true;
        }

        /// <summary>
        /// The shape as a box in the object's local space.
        /// </summary>
        internal virtual bool TryGetLocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = Vector3.zero;
            return false;
        }

        internal bool TryGetWorldBox(out Vector3 min, out Vector3 max)
        {
            min = Vector3.zero;
            max = Vector3.zero;
            Vector3 center, size;
            if (!TryGetLocalBox(out center, out size))
                return false;

            Matrix4x4 m = transform.localToWorldMatrix;
            float[] lo = { float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity };
            float[] hi = { float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity };
            for (int i = 0; i < 8; ++i)
            {
                Vector3 corner = new Vector3(
                    center.x + ((i & 1) != 0 ? 0.5f : -0.5f) * size.x,
                    center.y + ((i & 2) != 0 ? 0.5f : -0.5f) * size.y,
                    center.z + ((i & 4) != 0 ? 0.5f : -0.5f) * size.z);
                Vector3 w = m.MultiplyPoint3x4(corner);
                lo[0] = Math.Min(lo[0], w.x);
                lo[1] = Math.Min(lo[1], w.y);
                lo[2] = Math.Min(lo[2], w.z);
                hi[0] = Math.Max(hi[0], w.x);
                hi[1] = Math.Max(hi[1], w.y);
                hi[2] = Math.Max(hi[2], w.z);
            }
            min = new Vector3(lo[0], lo[1], lo[2]);
            max = new Vector3(hi[0], hi[1], hi[2]);
            return true;
        }
    }

    public sealed class BoxCollider : Collider
    {
        Vector3 m_Center = Vector3.zero;
        Vector3 m_Size = new Vector3(1f, 1f, 1f);

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override bool TryGetLocalBox(out Vector3 center, out Vector3 size)
        {
            center = m_Center;
            size = new Vector3(Math.Abs(m_Size.x), Math.Abs(m_Size.y), Math.Abs(m_Size.z));
            return true;
        }
    }

    public sealed class SphereCollider : Collider
    {
        Vector3 m_Center = Vector3.zero;
        float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override bool TryGetLocalBox(out Vector3 center, out Vector3 size)
        {
            float d = Math.Abs(m_Radius) * 2f;
            center = m_Center;
            size = new Vector3(d, d, d);
            return true;
        }
    }

    public sealed class MeshCollider : Collider
    {
        Mesh m_SharedMesh;

        /// <summary>
        /// The mesh given, else the object's MeshFilter mesh (as Unity fills it in when the collider
        /// is added).
        /// </summary>
        public Mesh sharedMesh
        {
            get
            {
                if (m_SharedMesh != null)
                    return m_SharedMesh;
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null ? filter.sharedMesh : null;
            }
            set { m_SharedMesh = value; }
        }

        internal override bool TryGetLocalBox(out Vector3 center, out Vector3 size)
        {
            Mesh mesh = sharedMesh;
            if (mesh == null)
            {
                center = Vector3.zero;
                size = Vector3.zero;
                return false;
            }
            Bounds b = mesh.bounds;
            center = b.center;
            size = b.size;
            return true;
        }
    }

    /// <summary>
    /// What OnCollisionEnter would receive. This stand-in simulates no collisions, so none is sent.
    /// </summary>
    public class Collision
    {
        public Transform transform
        {
            get { return null; }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        struct Pair : IEquatable<Pair>
        {
            public readonly Collider a;
            public readonly Collider b;

            public Pair(Collider a, Collider b)
            {
                this.a = a;
                this.b = b;
            }

            public bool Equals(Pair other)
            {
                return (ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b)) ||
                    (ReferenceEquals(a, other.b) && ReferenceEquals(b, other.a));
            }

            public override bool Equals(object obj)
            {
                return obj is Pair && Equals((Pair)obj);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
            }
        }

        static readonly bool[] s_ignoredLayers = new bool[32 * 32];
        static List<Pair> s_contacts = new List<Pair>();
        static HashSet<Pair> s_contactSet = new HashSet<Pair>();

        #region raycasts
        /// <summary>
        /// The nearest collider box the ray enters within maxDistance, among active enabled
        /// colliders on the layers of layerMask (by default all but Ignore Raycast).
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            if (hits.Length == 0)
            {
                hitInfo = new RaycastHit();
                return false;
            }
            hitInfo = hits[0];
            return true;
        }

        /// <summary>
        /// Every collider box the ray enters, nearest first.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                RaycastHit hit;
                if (c.Raycast(ray, out hit, maxDistance))
                {
                    // Inserted after every hit at the same distance, so ties keep the colliders' order.
                    int at = hits.Count;
                    while (at > 0 && hits[at - 1].distance > hit.distance)
                        at--;
                    hits.Insert(at, hit);
                }
            }
            return hits.ToArray();
        }

        /// <summary>
        /// The slab test of a ray against an axis-aligned box: the entry distance.
        /// A ray that starts inside the box does not hit it.
        /// </summary>
        internal static bool RayBox(Ray ray, Vector3 min, Vector3 max, float maxDistance, out float distance)
        {
            distance = 0f;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z };
            float[] hi = { max.x, max.y, max.z };

            float tNear = float.NegativeInfinity;
            float tFar = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; ++i)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                        return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i];
                float t2 = (hi[i] - o[i]) / d[i];
                float enter = Math.Min(t1, t2);
                float exit = Math.Max(t1, t2);
                if (enter > tNear)
                {
                    tNear = enter;
                    axis = i;
                }
                if (exit < tFar)
                    tFar = exit;
                if (tNear > tFar)
                    return false;
            }
            if (axis < 0 || tNear < 0f || tNear > maxDistance)
                return false;

            distance = tNear;
            return true;
        }
        #endregion

        #region layer collision matrix
        /// <summary>
        /// The project's layer collision matrix, which the host sets up: colliders on ignored layer
        /// pairs get no trigger messages. Raycasts are not affected.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
                throw new ArgumentException("Layer numbers must be between 0 and 31.");
            s_ignoredLayers[layer1 * 32 + layer2] = ignore;
            s_ignoredLayers[layer2 * 32 + layer1] = ignore;
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
                return false;
            return s_ignoredLayers[layer1 * 32 + layer2];
        }
        #endregion

        #region trigger contacts
        /// <summary>
        /// Called by the frame loop once a frame, before FixedUpdate. Pairs of colliders whose boxes
        /// overlap, at least one a trigger, on different objects: a new pair gets OnTriggerEnter, and
        /// every pair OnTriggerStay, on both objects with the other collider; a pair whose boxes
        /// part gets OnTriggerExit. A pair that ends otherwise (a collider disabled, deactivated,
        /// destroyed or no longer a trigger) ends without a message, as in Unity.
        /// </summary>
        internal static void Step()
        {
            List<Collider> live = new List<Collider>();
            List<Vector3> mins = new List<Vector3>();
            List<Vector3> maxs = new List<Vector3>();
            foreach (Collider c in LiveColliders())
            {
                Vector3 min, max;
                if (!c.TryGetWorldBox(out min, out max))
                    continue;
                live.Add(c);
                mins.Add(min);
                maxs.Add(max);
            }

            // Sweep along x: only boxes whose x ranges overlap are compared.
            int n = live.Count;
            int[] order = new int[n];
            for (int i = 0; i < n; ++i)
                order[i] = i;
            Array.Sort(order, delegate (int p, int q)
            {
                int byX = mins[p].x.CompareTo(mins[q].x);
                return byX != 0 ? byX : p.CompareTo(q);
            });

            List<KeyValuePair<int, int>> found = new List<KeyValuePair<int, int>>();
            for (int i = 0; i < n; ++i)
            {
                int p = order[i];
                for (int j = i + 1; j < n; ++j)
                {
                    int q = order[j];
                    if (mins[q].x > maxs[p].x)
                        break;
                    if (mins[q].y > maxs[p].y || mins[p].y > maxs[q].y ||
                        mins[q].z > maxs[p].z || mins[p].z > maxs[q].z)
                        continue;
                    if (!Qualifies(live[p], live[q]))
                        continue;
                    found.Add(p < q ? new KeyValuePair<int, int>(p, q) : new KeyValuePair<int, int>(q, p));
                }
            }
            found.Sort(delegate (KeyValuePair<int, int> x, KeyValuePair<int, int> y)
            {
                int byFirst = x.Key.CompareTo(y.Key);
                return byFirst != 0 ? byFirst : x.Value.CompareTo(y.Value);
            });

            List<Pair> now = new List<Pair>();
            HashSet<Pair> nowSet = new HashSet<Pair>();
            foreach (KeyValuePair<int, int> f in found)
            {
                Pair pair = new Pair(live[f.Key], live[f.Value]);
                now.Add(pair);
                nowSet.Add(pair);
            }

            List<Pair> before = s_contacts;
            HashSet<Pair> beforeSet = s_contactSet;
            s_contacts = now;
            s_contactSet = nowSet;

            foreach (Pair pair in before)
            {
                if (nowSet.Contains(pair) || !StillLive(pair.a) || !StillLive(pair.b) || !Qualifies(pair.a, pair.b))
                    continue;
                Send(pair.a, pair.b, "OnTriggerExit");
                Send(pair.b, pair.a, "OnTriggerExit");
            }
            foreach (Pair pair in now)
            {
                if (!beforeSet.Contains(pair))
                {
                    Send(pair.a, pair.b, "OnTriggerEnter");
                    Send(pair.b, pair.a, "OnTriggerEnter");
                }
                Send(pair.a, pair.b, "OnTriggerStay");
                Send(pair.b, pair.a, "OnTriggerStay");
            }
        }

        /// <summary>
        /// No contacts and no ignored layer pairs, for a fresh world.
        /// </summary>
        internal static void ResetState()
        {
            Array.Clear(s_ignoredLayers, 0, s_ignoredLayers.Length);
            s_contacts = new List<Pair>();
            s_contactSet = new HashSet<Pair>();
        }

        static bool Qualifies(Collider a, Collider b)
        {
            if (!a.isTrigger && !b.isTrigger)
                return false;
            if (a.gameObject == b.gameObject)
                return false;
            return !GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);
        }

        static bool StillLive(Collider c)
        {
            Vector3 min, max;
            return c != null && c.enabled && c.gameObject.activeInHierarchy && c.TryGetWorldBox(out min, out max);
        }

        static void Send(Collider self, Collider other, string message)
        {
            if (self == null || other == null)
                return;
            self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }
        #endregion

        /// <summary>
        /// Enabled colliders of active objects, in the order the world keeps them.
        /// </summary>
        static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = o as Collider;
                if (c != null && c.enabled && c.gameObject.activeInHierarchy)
                    list.Add(c);
            }
            return list;
        }
    }
}
