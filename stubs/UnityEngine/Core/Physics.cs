// Stand-ins for Unity's 2D/3D physics: colliders and rigidbodies are property holders (nothing moves by itself);
// Physics2D.Raycast/LinecastAll test the segment against the shapes of the active, enabled 2D colliders
// (box, circle, polygon) in the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct LayerMask
    {
        public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : layerName == "UI" ? 5 : -1;
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
    }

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
        public float mass { get; set; } = 1f;
        public void AddForce(Vector3 force) => velocity += force / mass * Time.fixedDeltaTime;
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

        static List<RaycastHit2D> Cast(Vector2 a, Vector2 b)
        {
            var hits = new List<RaycastHit2D>();
            foreach (Object o in Engine.FindAll(typeof(Collider2D), false))
            {
                var c = (Collider2D)o;
                if (c.enabled && c.Hit(a, b, out float f))
                    hits.Add(new RaycastHit2D { collider = c, fraction = f, point = a + (b - a) * f, distance = (b - a).magnitude * f });
            }
            hits.Sort((x, y) => x.fraction.CompareTo(y.fraction));
            return hits;
        }
    }
}
