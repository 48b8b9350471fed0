// Stand-in for the Unity engine's physics, which cannot be had here: axis-aligned 2D boxes for
// rays and taps (rotation ignored), and a flat 3D quad giving texture coordinates.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal bool Live => enabled && !IsDestroyed && !gameObject.asset && gameObject.activeInHierarchy;
        internal virtual bool Contains(Vector2 p) => false;
        /// <summary>Distance along a unit direction to where the ray enters, or -1.</summary>
        internal virtual float Enter(Vector2 origin, Vector2 dir, float maxDistance) => -1;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        void Bounds(out Vector2 min, out Vector2 max)
        {
            Vector3 s = transform.lossyScale, c = transform.position;
            float hx = Math.Abs(size.x * s.x) / 2, hy = Math.Abs(size.y * s.y) / 2;
            float cx = c.x + offset.x * s.x, cy = c.y + offset.y * s.y;
            min = new Vector2(cx - hx, cy - hy); max = new Vector2(cx + hx, cy + hy);
        }
        internal override bool Contains(Vector2 p)
        {
            Bounds(out var min, out var max);
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
        }
        internal override float Enter(Vector2 o, Vector2 d, float maxDistance)
        {
            Bounds(out var min, out var max);
            float tmin = 0, tmax = maxDistance;
            if (!Slab(o.x, d.x, min.x, max.x, ref tmin, ref tmax) || !Slab(o.y, d.y, min.y, max.y, ref tmin, ref tmax)) return -1;
            return tmin;
        }
        static bool Slab(float o, float d, float min, float max, ref float tmin, ref float tmax)
        {
            if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            if (t1 > t2) (t1, t2) = (t2, t1);
            tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
            return tmin <= tmax;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>Every enabled collider of an active object along the ray, nearest first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            Vector2 d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            var all = Engine.colliders2D;
            for (int i = 0; i < all.Count; i++)
            {
                var c = all[i];
                if (!c.Live) continue;
                float t = c.Enter(origin, d, distance);
                if (t >= 0) hits.Add(new RaycastHit2D { collider = c, distance = t, point = origin + d * t });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            var hits = RaycastAll(origin, direction, distance);
            return hits.Length > 0 ? hits[0] : default;
        }
    }

    /// <summary>
    /// Only holds the flag: nothing is simulated, so no body falls or moves on its own, unlike
    /// under Unity's physics step.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public bool isKinematic;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        internal bool Live => enabled && !IsDestroyed && !gameObject.asset && gameObject.activeInHierarchy;
    }

    /// <summary>A flat quad in its object's XY plane, one unit square scaled by the object.</summary>
    public class MeshCollider : Collider
    {
        internal bool Contains(Vector2 p, out Vector2 uv)
        {
            Vector3 s = transform.lossyScale, c = transform.position;
            uv = new Vector2((p.x - c.x) / s.x + 0.5f, (p.y - c.y) / s.y + 0.5f);
            return uv.x >= 0 && uv.x <= 1 && uv.y >= 0 && uv.y <= 1;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Vector2 textureCoord { get; internal set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            float best = float.MaxValue;
            foreach (var g in Engine.objects)
                foreach (var c in g.components)
                {
                    if (!(c is MeshCollider m) || !m.Live || Math.Abs(ray.direction.z) < 1e-9f) continue;
                    float t = (m.transform.position.z - ray.origin.z) / ray.direction.z;
                    if (t < 0 || t > maxDistance || t >= best) continue;
                    Vector3 p = ray.origin + ray.direction * t;
                    if (!m.Contains(p, out var uv)) continue;
                    best = t;
                    hit = new RaycastHit { collider = m, point = p, distance = t, textureCoord = uv };
                }
            return hit.collider != null;
        }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string name)
        {
            foreach (var kv in Engine.layerNames) if (kv.Value == name) return kv.Key;
            return -1;
        }
    }
}
