// Stand-ins for Unity's 2D/3D physics: rigidbodies are property holders (nothing moves by itself); the 2D colliders
// have real shapes (box, circle, convex polygon): Physics2D.Raycast/LinecastAll test a segment against them, and each
// frame the overlaps of trigger colliders (one of the pair a trigger, one with a Rigidbody2D on it or a parent) send
// OnTriggerEnter2D/OnTriggerExit2D to both objects, as Unity's physics step does. An object Destroy()ed this frame is
// out of the physics world already.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Segment casts test each enabled collider of an active object in that collider's local space
    /// and sort the hits by their fraction along the segment; trigger stepping takes world shapes,
    /// checks pairs with separating-axis or circle tests, and compares the set with the last
    /// frame's to send enter and exit by name.
    /// </summary>
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct LayerMask
    {
        /// <summary>
        /// Only Default and UI are known here, and every other name gives -1, whereas Unity also
        /// names its other built-in layers and the project's own layers.
        /// </summary>
        public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : layerName == "UI" ? 5 : -1;
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
    public class BoxCollider : Collider { }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }

        // where the segment a-b (world) first meets the shape, as a fraction of a-b; tested in the collider's local space
        internal bool Hit(Vector2 a, Vector2 b, out float fraction)
        {
            Vector2 la = (Vector2)transform.InverseTransformPoint(a) - offset, lb = (Vector2)transform.InverseTransformPoint(b) - offset;
            return LocalHit(la, lb, out fraction);
        }
        internal virtual bool LocalHit(Vector2 a, Vector2 b, out float fraction) { fraction = 0f; return false; }

        // the shape in world space: a convex polygon, or (poly null) a circle
        internal virtual Vector2[] WorldPoly(out Vector2 center, out float radius) { center = default; radius = 0f; return new Vector2[0]; }
        internal Vector2[] ToWorld(Vector2[] local)
        {
            var w = new Vector2[local.Length];
            for (int i = 0; i < local.Length; i++) w[i] = transform.TransformPoint(local[i] + offset);
            return w;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        public Bounds bounds
        {
            get
            {
                Vector3 c = transform.TransformPoint(offset);
                Vector3 s = transform.lossyScale;
                return new Bounds(c, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0f));
            }
        }
        internal override Vector2[] WorldPoly(out Vector2 center, out float radius)
        {
            center = default; radius = 0f;
            Vector2 h = size * 0.5f;
            return ToWorld(new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) });
        }
        internal override bool LocalHit(Vector2 a, Vector2 b, out float fraction)
        {
            // slab test against the box centred on the origin
            float t0 = 0f, t1 = 1f;
            Vector2 d = b - a, h = size * 0.5f;
            for (int i = 0; i < 2; i++)
            {
                float p = i == 0 ? a.x : a.y, dd = i == 0 ? d.x : d.y, e = i == 0 ? h.x : h.y;
                if (Math.Abs(dd) < 1e-9f) { if (p < -e || p > e) { fraction = 0f; return false; } continue; }
                float u = (-e - p) / dd, v = (e - p) / dd;
                if (u > v) (u, v) = (v, u);
                t0 = Math.Max(t0, u); t1 = Math.Min(t1, v);
                if (t0 > t1) { fraction = 0f; return false; }
            }
            fraction = t0;
            return true;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Vector2[] WorldPoly(out Vector2 center, out float r)
        {
            center = transform.TransformPoint(offset);
            Vector3 s = transform.lossyScale;
            r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return null;
        }
        internal override bool LocalHit(Vector2 a, Vector2 b, out float fraction)
        {
            fraction = 0f;
            if (a.sqrMagnitude <= radius * radius) return true;
            Vector2 d = b - a;
            float qa = Vector2.Dot(d, d), qb = 2f * Vector2.Dot(a, d), qc = a.sqrMagnitude - radius * radius;
            float disc = qb * qb - 4f * qa * qc;
            if (qa < 1e-12f || disc < 0f) return false;
            float t = (-qb - (float)Math.Sqrt(disc)) / (2f * qa);
            if (t < 0f || t > 1f) return false;
            fraction = t;
            return true;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];
        internal override Vector2[] WorldPoly(out Vector2 center, out float radius) { center = default; radius = 0f; return ToWorld(points); }
        internal override bool LocalHit(Vector2 a, Vector2 b, out float fraction)
        {
            fraction = 0f;
            int n = points.Length;
            if (n < 3) return false;
            if (Inside(a)) return true;
            bool hit = false;
            float best = 1f;
            for (int i = 0; i < n; i++)
            {
                Vector2 p = points[i], q = points[(i + 1) % n], r = b - a, s = q - p;
                float den = r.x * s.y - r.y * s.x;
                if (Math.Abs(den) < 1e-12f) continue;
                Vector2 ap = p - a;
                float t = (ap.x * s.y - ap.y * s.x) / den, u = (ap.x * r.y - ap.y * r.x) / den;
                if (t >= 0f && t <= 1f && u >= 0f && u <= 1f && t <= best) { best = t; hit = true; }
            }
            fraction = best;
            return hit;
        }
        bool Inside(Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
                if ((points[i].y > p.y) != (points[j].y > p.y) &&
                    p.x < (points[j].x - points[i].x) * (p.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
                    inside = !inside;
            return inside;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
    }

    // what OnCollisionEnter2D would be given; nothing moves here, so no collision ever happens
    public class Collision2D
    {
        public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
        public GameObject gameObject { get; internal set; }
    }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool freezeRotation { get; set; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        /// <summary>
        /// The velocity changes at once here, where Unity's default force mode divides by the
        /// body's mass and applies the change in the next physics step.
        /// </summary>
        public void AddForce(Vector3 force) => velocity += force * Time.fixedDeltaTime;   // a body of mass 1
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Transform transform => collider?.transform;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, float.PositiveInfinity);
        /// <summary>
        /// An infinite distance is cut to 1e7 units here, unlike Unity's unbounded cast.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            float len = float.IsInfinity(distance) ? 1e7f : distance;
            Vector2 end = direction.sqrMagnitude > 0f ? origin + direction.normalized * len : origin;
            List<RaycastHit2D> hits = Cast(origin, end);
            return hits.Count > 0 ? hits[0] : default;
        }
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end)
        {
            List<RaycastHit2D> hits = Cast(start, end);
            return hits.Count > 0 ? hits[0] : default;
        }
        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end) => Cast(start, end).ToArray();

        // ---- triggers, once a frame ----
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void ResetTriggers() => touching.Clear();

        internal static void StepTriggers()
        {
            var live = new List<(Collider2D c, Vector2[] poly, Vector2 centre, float radius, bool body)>();
            foreach (Collider2D c in Engine.colliders2D)
                if (!c.destroyed && c.enabled && c.gameObject.activeInHierarchy && !Engine.pendingDestroy.Contains(c.gameObject))
                {
                    Vector2[] poly = c.WorldPoly(out Vector2 centre, out float radius);
                    live.Add((c, poly, centre, radius, c.GetComponentInParent<Rigidbody2D>() != null));
                }
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    var a = live[i]; var b = live[j];
                    // Only colliders on one GameObject are kept apart here, while Unity also never
                    // pairs two colliders attached to the same Rigidbody2D.
                    if (!(a.c.isTrigger || b.c.isTrigger) || !(a.body || b.body) || a.c.gameObject == b.c.gameObject) continue;
                    if (Overlap(a.poly, a.centre, a.radius, b.poly, b.centre, b.radius)) now.Add((a.c, b.c));
                }
            HashSet<(Collider2D, Collider2D)> before = touching;
            touching = now;
            foreach (var p in before)
                if (!now.Contains(p)) { Send(p.Item1, "OnTriggerExit2D", p.Item2); Send(p.Item2, "OnTriggerExit2D", p.Item1); }
            foreach (var p in now)
                if (!before.Contains(p)) { Send(p.Item1, "OnTriggerEnter2D", p.Item2); Send(p.Item2, "OnTriggerEnter2D", p.Item1); }
        }

        static void Send(Collider2D to, string message, Collider2D other)
        {
            if (to.destroyed || !to.gameObject.activeInHierarchy) return;
            foreach (Component c in to.gameObject.comps.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Engine.CallByName(mb, message, other);
        }

        static bool Overlap(Vector2[] pa, Vector2 ca, float ra, Vector2[] pb, Vector2 cb, float rb)
        {
            const float eps = 1e-4f;
            if (pa == null && pb == null) return (ca - cb).magnitude < ra + rb - eps;
            if (pa == null) return CirclePoly(ca, ra, pb);
            if (pb == null) return CirclePoly(cb, rb, pa);
            if (pa.Length < 3 || pb.Length < 3) return false;
            return !Separated(pa, pb) && !Separated(pb, pa);

            bool Separated(Vector2[] p, Vector2[] q)
            {
                for (int i = 0; i < p.Length; i++)
                {
                    Vector2 e = p[(i + 1) % p.Length] - p[i], n = new Vector2(-e.y, e.x);
                    float minP = float.MaxValue, maxP = float.MinValue, minQ = float.MaxValue, maxQ = float.MinValue;
                    foreach (Vector2 v in p) { float d = Vector2.Dot(v, n); minP = Math.Min(minP, d); maxP = Math.Max(maxP, d); }
                    foreach (Vector2 v in q) { float d = Vector2.Dot(v, n); minQ = Math.Min(minQ, d); maxQ = Math.Max(maxQ, d); }
                    float slack = eps * Math.Max(1f, n.magnitude);
                    if (maxP <= minQ + slack || maxQ <= minP + slack) return true;
                }
                return false;
            }
            bool CirclePoly(Vector2 c, float r, Vector2[] p)
            {
                if (p.Length < 3) return false;
                bool inside = true;
                float sign = 0f;
                for (int i = 0; i < p.Length; i++)
                {
                    Vector2 a = p[i], b = p[(i + 1) % p.Length], e = b - a;
                    float cross = e.x * (c.y - a.y) - e.y * (c.x - a.x);
                    if (sign == 0f) sign = Math.Sign(cross);
                    else if (Math.Sign(cross) != sign && cross != 0f) inside = false;
                    float t = Math.Max(0f, Math.Min(1f, Vector2.Dot(c - a, e) / Math.Max(Vector2.Dot(e, e), 1e-12f)));
                    if ((a + e * t - c).magnitude < r - eps) return true;
                }
                return inside;
            }
        }

        /// <summary>
        /// Every enabled collider on an active object is tested, whatever its layer, while Unity's
        /// casts without a mask leave out the Ignore Raycast layer.
        /// </summary>
        static List<RaycastHit2D> Cast(Vector2 a, Vector2 b)
        {
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Engine.colliders2D)
            {
                if (c.destroyed || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                if (c.Hit(a, b, out float f))
                    hits.Add(new RaycastHit2D { collider = c, fraction = f, point = a + (b - a) * f, distance = (b - a).magnitude * f });
            }
            hits.Sort((x, y) => x.fraction.CompareTo(y.fraction));
            return hits;
        }
    }
}
