// Stand-in for UnityEngine's 2D and 3D physics as the scripts use it: colliders as boxes and
// polygons, point raycasts into the screen, a 3D box raycast, and Rigidbody2D as plain state.
// Trigger and mouse messages are sent by Engine each frame.
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Rotation is ignored in both Collider2D shapes here, while Unity's bounds and overlap tests
    /// follow the rotated collider.
    /// </summary>
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public abstract Bounds bounds { get; }
        internal abstract bool Contains(Vector2 point);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(s, offset),
                                  new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0));
            }
        }
        internal override bool Contains(Vector2 p)
        {
            Bounds b = bounds;
            return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        Vector2[] World()
        {
            Vector3 s = transform.lossyScale, p = transform.position;
            return points.Select(q => (Vector2)(p + Vector3.Scale(s, q + offset))).ToArray();
        }

        public override Bounds bounds
        {
            get
            {
                var w = World();
                Vector3 min = new Vector3(w.Min(q => q.x), w.Min(q => q.y), 0), max = new Vector3(w.Max(q => q.x), w.Max(q => q.y), 0);
                return new Bounds((min + max) / 2, max - min);
            }
        }

        internal override bool Contains(Vector2 p)
        {
            var w = World();
            bool inside = false;
            for (int i = 0, j = w.Length - 1; i < w.Length; j = i++)
                if ((w[i].y > p.y) != (w[j].y > p.y) && p.x < (w[j].x - w[i].x) * (p.y - w[i].y) / (w[j].y - w[i].y) + w[i].x)
                    inside = !inside;
            return inside;
        }
    }

    public class BoxCollider : Behaviour
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public float mass = 1f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
    }

    public static class Physics2D
    {
        /// <summary>A ray straight into the screen: the first collider under the origin.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction is ignored and the point is always the origin, unlike Unity, which
            // casts along the direction and reports where the ray meets a collider.
            return new RaycastHit2D { collider = Engine.ColliderAt(origin), point = origin };
        }
    }

    public static class Physics
    {
        /// <summary>The nearest BoxCollider that the ray enters, with the point and normal of that face.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            float best = float.MaxValue;
            // Only enabled BoxColliders are tested, each as an axis-aligned box; Unity's
            // Physics.Raycast hits every collider type and respects rotation.
            foreach (var box in Engine.LiveComponents().OfType<BoxCollider>().Where(b => b.enabled))
            {
                Vector3 s = box.transform.lossyScale, c = box.transform.position + Vector3.Scale(s, box.center);
                Vector3 half = Vector3.Scale(s, box.size) / 2;
                float enter = float.MinValue, exit = float.MaxValue;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    float o = Get(ray.origin, i), d = Get(ray.direction, i), lo = Get(c, i) - Mathf.Abs(Get(half, i)), hi = Get(c, i) + Mathf.Abs(Get(half, i));
                    if (d == 0) { if (o < lo || o > hi) { exit = float.MinValue; } continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                    if (t1 > enter) { enter = t1; axis = i; }
                    exit = Mathf.Min(exit, t2);
                }
                if (axis < 0 || enter > exit || enter < 0 || enter >= best) continue;
                best = enter;
                var normal = Vector3.zero;
                Set(ref normal, axis, -Mathf.Sign(Get(ray.direction, axis)));
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * enter, normal = normal };
            }
            return best < float.MaxValue;
        }

        static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
        static void Set(ref Vector3 v, int i, float f) { if (i == 0) v.x = f; else if (i == 1) v.y = f; else v.z = f; }
    }
}
