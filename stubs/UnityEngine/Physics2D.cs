// Stand-in for Unity's 2D physics: box and circle colliders on layers, Raycast against them, and trigger enters between them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal Vector2 WorldCenter()
        {
            Vector3 scale = transform.lossyScale;
            return (Vector2)transform.position + new Vector2(offset.x * scale.x, offset.y * scale.y);
        }

        public virtual Bounds bounds { get { return new Bounds(WorldCenter(), Vector3.zero); } }

        // Where a ray from origin along unit dir first meets this collider, or -1.
        internal virtual float Intersect(Vector2 origin, Vector2 dir, float distance) { return -1f; }
        internal virtual bool Overlaps(Collider2D other) { return other.Intersects(bounds); }
        internal bool Intersects(Bounds b) { return bounds.Intersects(b); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                // The box stays axis-aligned and ignores the transform's rotation, unlike Unity,
                // where a BoxCollider2D turns with its object.
                return new Bounds(WorldCenter(), new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0f));
            }
        }

        internal override float Intersect(Vector2 origin, Vector2 dir, float distance)
        {
            Bounds b = bounds;
            float tMin = 0f, tMax = distance;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y;
                float d = axis == 0 ? dir.x : dir.y;
                float lo = axis == 0 ? b.min.x : b.min.y;
                float hi = axis == 0 ? b.max.x : b.max.y;
                if (Math.Abs(d) < 1E-8f)
                {
                    if (o < lo || o > hi) return -1f;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return -1f;
            }
            return tMin;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        private float WorldRadius()
        {
            Vector3 scale = transform.lossyScale;
            return radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
        }

        public override Bounds bounds
        {
            get { float r = WorldRadius(); return new Bounds(WorldCenter(), new Vector3(r * 2f, r * 2f, 0f)); }
        }

        internal override float Intersect(Vector2 origin, Vector2 dir, float distance)
        {
            Vector2 c = WorldCenter();
            float r = WorldRadius();
            Vector2 m = origin - c;
            if (m.sqrMagnitude <= r * r) return 0f;
            float b = Vector2.Dot(m, dir);
            float disc = b * b - (m.sqrMagnitude - r * r);
            if (disc < 0f) return -1f;
            float t = -b - (float)Math.Sqrt(disc);
            return t >= 0f && t <= distance ? t : -1f;
        }

        internal override bool Overlaps(Collider2D other)
        {
            CircleCollider2D circle = other as CircleCollider2D;
            if (circle != null)
            {
                float r = WorldRadius() + circle.WorldRadius();
                return (WorldCenter() - circle.WorldCenter()).sqrMagnitude <= r * r;
            }
            // A circle against a box is tested with the circle's bounding square, so corners can
            // overlap here where Unity's exact shape test finds no contact.
            return base.Overlaps(other);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~4;

        private static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        private static List<Collider2D> Colliders(int layerMask)
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Object o in EngineLoop.FindLoaded(typeof(Collider2D)))
            {
                Collider2D c = (Collider2D)o;
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            }
            return list;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            float bestT = float.PositiveInfinity;
            foreach (Collider2D c in Colliders(layerMask))
            {
                // Triggers are always skipped by these raycasts, while Unity's raycasts hit
                // triggers by default unless queriesHitTriggers is turned off.
                if (c.isTrigger) continue;
                float t = c.Intersect(origin, dir, distance);
                if (t >= 0f && t < bestT)
                {
                    bestT = t;
                    best.collider = c;
                    best.distance = t;
                    best.point = origin + dir * t;
                }
            }
            return best;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            foreach (Collider2D c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                Vector2 closest = new Vector2(Mathf.Clamp(point.x, b.min.x, b.max.x), Mathf.Clamp(point.y, b.min.y, b.max.y));
                CircleCollider2D circle = c as CircleCollider2D;
                if (circle != null) closest = circle.WorldCenter() + Vector2.ClampMagnitude(point - circle.WorldCenter(), b.extents.x);
                if ((closest - point).sqrMagnitude <= radius * radius) return c;
            }
            return null;
        }

        // Sends OnTriggerEnter2D to both sides when two colliders, one of them a trigger, begin to overlap.
        internal static void SimulateTriggers()
        {
            List<Collider2D> all = Colliders(~0);
            HashSet<KeyValuePair<Collider2D, Collider2D>> now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    // No Rigidbody2D is required here, while Unity sends trigger messages only
                    // when at least one of the two colliders has a Rigidbody2D.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (a.gameObject == b.gameObject || !a.Overlaps(b)) continue;
                    KeyValuePair<Collider2D, Collider2D> pair = new KeyValuePair<Collider2D, Collider2D>(a, b);
                    now.Add(pair);
                    if (touching.Contains(pair)) continue;
                    SendTrigger(a, b);
                    SendTrigger(b, a);
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        private static void SendTrigger(Collider2D self, Collider2D other)
        {
            if (self.m_Destroyed || other.m_Destroyed) return;
            foreach (Component c in self.gameObject.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                // Disabled scripts get no trigger message here, while Unity also sends
                // OnTriggerEnter2D to disabled MonoBehaviours.
                if (mb != null && mb.isActiveAndEnabled && mb.m_Awoken) EngineLoop.Send(mb, "OnTriggerEnter2D", other);
            }
        }
    }
}
