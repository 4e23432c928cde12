// Stand-in for the Unity engine: layers, colliders, raycasts and casts, triggers, rigidbodies and
// the character controller, in their plainest working form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>The named layers of the project's layer table (its `layers:` list, indexed by
        /// layer, the built-in names included), which the game's build puts beside the program.</summary>
        static readonly Dictionary<string, int> named = Table();
        static Dictionary<string, int> layers = new Dictionary<string, int>(named);

        static Dictionary<string, int> Table()
        {
            var table = new Dictionary<string, int>();
            string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"));
            int layer = 0;
            foreach (string line in lines.SkipWhile(l => l.Trim() != "layers:").Skip(1).TakeWhile(l => l.TrimStart().StartsWith("-")))
            {
                string name = line.Trim().Substring(1).Trim();
                if (name.Length > 0) table[name] = layer;
                layer++;
            }
            return table;
        }

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };

        internal static void ResetLayers() => layers = new Dictionary<string, int>(named);

        /// <summary>Any other name gets the lowest free layer from 8 the first time, and keeps it.</summary>
        public static int NameToLayer(string layerName)
        {
            // An unknown name gets a new layer here and GetMask takes it in, unlike Unity, where
            // NameToLayer returns -1 and GetMask leaves that name out.
            if (!layers.TryGetValue(layerName, out int layer))
                layers[layerName] = layer = Enumerable.Range(8, 24).First(free => !layers.ContainsValue(free));
            return layer;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames) mask |= 1 << NameToLayer(name);
            return mask;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        /// <summary>
        /// This is always the collider's own transform in this stub, while Unity gives the
        /// transform of the attached rigidbody when there is one.
        /// </summary>
        public Transform transform => collider?.transform;
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public abstract Bounds bounds { get; }

        /// <summary>Where a ray from outside first meets the shape; a ray that starts inside misses.</summary>
        internal abstract bool RayTest(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal);

        internal bool Live => enabled && !destroyed && go.activeInHierarchy && !go.isAsset;

        internal Rigidbody body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody rb) return rb;
                return null;
            }
        }

        /// <summary>Ray against a box centred at the origin with the given half sizes, in its own space.</summary>
        internal static bool BoxTest(Vector3 o, Vector3 d, Vector3 half, out float distance, out Vector3 normal)
        {
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = -1;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { half.x, half.y, half.z };
            distance = 0;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-12f)
                {
                    if (os[i] < -hs[i] || os[i] > hs[i]) return false;
                    continue;
                }
                float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
                if (Math.Min(t1, t2) > enter) { enter = Math.Min(t1, t2); axis = i; }
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            // A ray that starts in the box, or on its surface leaving it, does not hit it.
            if (axis < 0 || enter < 0 || enter > exit || exit <= 1e-5f) return false;
            distance = enter;
            float[] n = new float[3];
            n[axis] = ds[axis] > 0 ? -1 : 1;
            normal = new Vector3(n[0], n[1], n[2]);
            return true;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        Vector3 Half
        {
            get
            {
                Vector3 s = Vector3.Scale(transform.lossyScale, size) * 0.5f;
                return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            }
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 c = transform.TransformPoint(center), h = Half;
                Quaternion r = transform.rotation;
                var corners = new List<Vector3>();
                for (int i = 0; i < 8; i++)
                    corners.Add(c + r * new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                return Bounds.FromPoints(corners, c);
            }
        }

        internal override bool RayTest(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Quaternion r = transform.rotation, inverse = Quaternion.Inverse(r);
            bool hit = BoxTest(inverse * (origin - transform.TransformPoint(center)), inverse * direction, Half, out distance, out normal);
            normal = r * normal;
            return hit;
        }
    }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        List<Vector3> WorldVertices() =>
            sharedMesh == null ? new List<Vector3>() : sharedMesh.vertices.Select(transform.TransformPoint).ToList();

        public override Bounds bounds => Bounds.FromPoints(WorldVertices(), transform.position);

        /// <summary>Nearest triangle that the ray meets, from either side.</summary>
        internal override bool RayTest(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            // Triangles are hit from both faces here, unlike Unity, whose default queries miss the
            // back faces of a mesh collider.
            distance = float.PositiveInfinity;
            normal = Vector3.zero;
            if (sharedMesh == null) return false;
            List<Vector3> v = WorldVertices();
            int[] tris = sharedMesh.triangles;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = v[tris[i]], e1 = v[tris[i + 1]] - a, e2 = v[tris[i + 2]] - a;
                Vector3 p = Vector3.Cross(direction, e2);
                float det = Vector3.Dot(e1, p);
                if (Math.Abs(det) < 1e-9f) continue;
                Vector3 s = origin - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0 || u > 1) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(direction, q) / det;
                if (w < 0 || u + w > 1) continue;
                float t = Vector3.Dot(e2, q) / det;
                if (t <= 1e-5f || t >= distance) continue;
                distance = t;
                normal = Vector3.Cross(e1, e2).normalized;
                if (Vector3.Dot(normal, direction) > 0) normal = -normal;
            }
            return !float.IsPositiveInfinity(distance);
        }
    }

    /// <summary>An upright box of radius and height that moves by Move and rests on what is below.</summary>
    public sealed class CharacterController : Collider
    {
        internal float height = 2, radius = 0.5f;

        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        Vector3 Half => new Vector3(radius, height / 2, radius);

        public override Bounds bounds => new Bounds(transform.position, Half * 2);

        internal override bool RayTest(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal) =>
            BoxTest(origin - transform.position, direction, Half, out distance, out normal);

        /// <summary>
        /// Move only lowers onto support beneath the box and passes through walls and ceilings,
        /// returning nothing, unlike Unity's capsule, which slides along solid colliders and
        /// returns CollisionFlags.
        /// </summary>
        public void Move(Vector3 motion)
        {
            Bounds b = bounds;
            float floor = Physics.SupportBelow(gameObject, b);
            isGrounded = false;
            if (motion.y <= 0 && b.min.y + motion.y <= floor + 1e-4f)
            {
                motion.y = floor - b.min.y;
                isGrounded = true;
            }
            transform.position += motion;
            velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero;
        }
    }

    public sealed class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        /// <summary>
        /// No step in this stub reads sleepThreshold, so bodies never sleep, unlike Unity.
        /// </summary>
        public float sleepThreshold { get; set; } = 0.005f;
        public Vector3 velocity { get; set; }

        /// <summary>A force on a body of mass 1, for one fixed step.</summary>
        public void AddForce(Vector3 force) => velocity += force * Engine.FixedDeltaTime;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void ResetState()
        {
            ignoredLayers.Clear();
            touching = new HashSet<(Collider, Collider)>();
        }

        /// <summary>
        /// Only the trigger pairs in Step check this set, and nothing removes a pair, while in
        /// Unity a third argument turns ignoring back off and solid contacts obey it too.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2) =>
            ignoredLayers.Add((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));

        static bool Ignored(Collider a, Collider b) =>
            ignoredLayers.Contains((Math.Min(a.gameObject.layer, b.gameObject.layer), Math.Max(a.gameObject.layer, b.gameObject.layer)));

        internal static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (GameObject go in Engine.objects)
                foreach (Component c in go.components)
                    if (c is Collider col && col.Live) list.Add(col);
            return list;
        }

        /// <summary>Every hit along the ray within the distance, nearest first.</summary>
        internal static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, Func<Collider, bool> skip = null)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return hits;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (skip != null && skip(c))) continue;
                if (c.RayTest(origin, d, out float t, out Vector3 n) && t <= maxDistance)
                    hits.Add(new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask);

        /// <summary>
        /// Hits come sorted nearest first here, while Unity gives RaycastAll and the cast-all
        /// queries in no set order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) =>
            Cast(ray.origin, ray.direction, maxDistance, layerMask).ToArray();

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) =>
            Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask)
        {
            var corners = new List<Vector3>();
            Vector3 end = center + direction.normalized * maxDistance;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = orientation * new Vector3((i & 1) == 0 ? -halfExtents.x : halfExtents.x,
                    (i & 2) == 0 ? -halfExtents.y : halfExtents.y, (i & 4) == 0 ? -halfExtents.z : halfExtents.z);
                corners.Add(center + corner);
                corners.Add(end + corner);
            }
            // The whole swept path is one axis-aligned box, each hit's point is the nearest point
            // of the collider's bounds to the start, and its normal faces back along the motion,
            // unlike Unity, which sweeps the true shape and reports the real contact.
            return Sweep(center, direction, Bounds.FromPoints(corners, center), layerMask);
        }

        /// <summary>
        /// The sphere is swept as a box with half size radius, so its corners catch what Unity's
        /// sphere would miss.
        /// </summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask) =>
            BoxCastAll(origin, Vector3.one * radius, direction, Quaternion.identity, maxDistance, layerMask);

        /// <summary>Every collider that the swept shape's bounds meet, nearest first.</summary>
        static RaycastHit[] Sweep(Vector3 start, Vector3 direction, Bounds swept, int layerMask)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || !swept.Overlaps(c.bounds, 0)) continue;
                Vector3 p = c.bounds.ClosestPoint(start);
                hits.Add(new RaycastHit { point = p, normal = -d, distance = Math.Max(0, Vector3.Dot(p - start, d)), collider = c });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>The highest top, at or below the bottom of the given bounds, of a solid collider beneath them.</summary>
        internal static float SupportBelow(GameObject self, Bounds b)
        {
            float best = float.NegativeInfinity;
            foreach (Collider c in Colliders())
            {
                if (c.isTrigger || Engine.IsUnder(c.transform, self.transform)) continue;
                Bounds o = c.bounds;
                bool beneath = o.min.x < b.max.x && b.min.x < o.max.x && o.min.z < b.max.z && b.min.z < o.max.z;
                if (beneath && o.max.y <= b.min.y + 1e-3f) best = Math.Max(best, o.max.y);
            }
            return best;
        }

        /// <summary>One physics step: bodies move and fall, then triggers enter and exit.</summary>
        internal static void Step(float dt)
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                var rb = go.GetComponent<Rigidbody>();
                if (rb == null || rb.isKinematic || !go.activeInHierarchy) continue;
                // Bodies only fall and stop on support below, with no sideways contact, rotation,
                // drag or mass, unlike Unity's simulation.
                if (rb.useGravity) rb.velocity += new Vector3(0, -9.81f, 0) * dt;
                Vector3 move = rb.velocity * dt;
                var solids = Colliders().Where(c => !c.isTrigger && Engine.IsUnder(c.transform, go.transform)).Select(c => c.bounds).ToList();
                if (move.y < 0 && solids.Count > 0)
                {
                    var b = Bounds.FromPoints(solids.SelectMany(s => new[] { s.min, s.max }), go.transform.position);
                    float floor = SupportBelow(go, b);
                    if (b.min.y + move.y < floor)
                    {
                        move.y = floor - b.min.y;
                        rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                    }
                }
                go.transform.position += move;
            }

            List<Collider> all = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    // Two solid colliders send no message here, unlike Unity's OnCollisionEnter,
                    // and overlap is tested on axis-aligned bounds rather than on the shapes.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody ba = a.body, bb = b.body;
                    bool moving = ba != null || bb != null || a is CharacterController || b is CharacterController;
                    if (!moving || (ba != null && ba == bb) || a.gameObject == b.gameObject || Ignored(a, b)) continue;
                    if (a.bounds.Overlaps(b.bounds)) now.Add((a, b));
                }
            // Only Enter and Exit are sent, while Unity also sends OnTriggerStay on each step that
            // a pair still overlaps.
            foreach (var pair in now)
                if (!touching.Contains(pair)) Tell(pair, "OnTriggerEnter");
            foreach (var pair in touching)
                if (!now.Contains(pair)) Tell(pair, "OnTriggerExit");
            touching = now;
        }

        static void Tell((Collider a, Collider b) pair, string message)
        {
            Notify(pair.a.gameObject, message, pair.b);
            Notify(pair.b.gameObject, message, pair.a);
        }

        static void Notify(GameObject go, string message, Collider other)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && Engine.FindMessage(mb.GetType(), message, other, true) is var m && m != null)
                    Engine.Call(mb, m, other);
        }
    }
}
