// Stand-in for the engine's 2D physics: colliders, Rigidbody2D, Physics2D.Raycast and trigger contacts.
// Bodies are not simulated; overlaps of circles, axis-aligned boxes and edge chains are.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Platform", "Horizontal Line" };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        /// <summary>
        /// Looks names up in this fixed list rather than in the project's layer settings. A name
        /// not in the list gives -1.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    public sealed class Rigidbody2D : Component
    {
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy;

        public abstract Bounds bounds { get; }

        internal Vector2 Center => transform.TransformPoint(offset);

        internal virtual IEnumerable<(Vector2 a, Vector2 b)> Segments => Enumerable.Empty<(Vector2, Vector2)>();
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }

        public override Bounds bounds => new Bounds(Center, new Vector3(WorldRadius * 2, WorldRadius * 2, 0));
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds
        {
            // The box is the axis-aligned rectangle of the scaled size, so rotating the object
            // does not turn it, unlike the engine's BoxCollider2D. Raycast and the overlap tests
            // both use this shape.
            get { var s = transform.lossyScale; return new Bounds(Center, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0)); }
        }
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        internal override IEnumerable<(Vector2 a, Vector2 b)> Segments
        {
            get
            {
                var world = points.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray();
                for (int i = 0; i + 1 < world.Length; i++) yield return (world[i], world[i + 1]);
            }
        }

        public override Bounds bounds
        {
            get
            {
                var world = points.Select(p => (Vector3)transform.TransformPoint(p + offset)).ToArray();
                var box = new Bounds(world.Length > 0 ? world[0] : transform.position, Vector3.zero);
                foreach (var p in world) box.Encapsulate(p);
                return box;
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<Collider2D> Live => Engine.components.OfType<Collider2D>().Where(c => c.Live);

        /// <summary>The nearest collider of the layer mask along the ray, triggers included.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var dir = direction.normalized;
            var best = new RaycastHit2D();
            float bestT = float.MaxValue;
            foreach (var c in Live)
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float? t = RayDistance(c, origin, dir);
                if (t is float d && d <= distance && d < bestT)
                {
                    bestT = d;
                    best = new RaycastHit2D { collider = c, point = origin + dir * d, distance = d };
                }
            }
            return best;
        }

        internal static Collider2D OverlapPoint(Vector2 point) =>
            Live.FirstOrDefault(c => Overlaps(c, Disc(point, 0)));

        static float? RayDistance(Collider2D c, Vector2 o, Vector2 d)
        {
            switch (c)
            {
                case CircleCollider2D circle:
                {
                    var center = circle.Center;
                    float r = circle.WorldRadius;
                    var m = o - center;
                    float cc = Vector2.Dot(m, m) - r * r;
                    if (cc <= 0) return 0;
                    float b = Vector2.Dot(m, d);
                    float disc = b * b - cc;
                    if (b > 0 || disc < 0) return null;
                    return -b - (float)Math.Sqrt(disc);
                }
                case BoxCollider2D box:
                {
                    var bb = box.bounds;
                    float tmin = 0, tmax = float.MaxValue;
                    for (int i = 0; i < 2; i++)
                    {
                        float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y;
                        float lo = i == 0 ? bb.min.x : bb.min.y, hi = i == 0 ? bb.max.x : bb.max.y;
                        if (Math.Abs(di) < 1e-9f)
                        {
                            if (oi < lo || oi > hi) return null;
                            continue;
                        }
                        float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                        tmin = Math.Max(tmin, Math.Min(t1, t2));
                        tmax = Math.Min(tmax, Math.Max(t1, t2));
                        if (tmin > tmax) return null;
                    }
                    return tmin;
                }
                default:
                {
                    float? best = null;
                    foreach (var (a, b) in c.Segments)
                    {
                        var t = RaySegment(o, d, a, b);
                        if (t is float v && (best == null || v < best)) best = v;
                    }
                    return best;
                }
            }
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        static float? RaySegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b)
        {
            var e = b - a;
            float denom = Cross(d, e);
            if (Math.Abs(denom) < 1e-9f) return null;
            float t = Cross(a - o, e) / denom;
            float u = Cross(a - o, d) / denom;
            return t >= 0 && u >= 0 && u <= 1 ? t : (float?)null;
        }

        // ---- overlap of two shapes ----

        struct Shape
        {
            public int kind; // 0 disc, 1 box, 2 chain
            public Vector2 center;
            public float radius;
            public Vector2 min, max;
            public (Vector2 a, Vector2 b)[] segments;
        }

        static Shape Disc(Vector2 c, float r) => new Shape { kind = 0, center = c, radius = r };

        static Shape ShapeOf(Collider2D c)
        {
            switch (c)
            {
                case CircleCollider2D circle: return Disc(circle.Center, circle.WorldRadius);
                case BoxCollider2D box: return new Shape { kind = 1, min = box.bounds.min, max = box.bounds.max };
                default: return new Shape { kind = 2, segments = c.Segments.ToArray() };
            }
        }

        static bool Overlaps(Collider2D c, Shape s) => Overlaps(ShapeOf(c), s);

        static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            var e = b - a;
            float len = Vector2.Dot(e, e);
            float t = len < 1e-12f ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, e) / len);
            return a + e * t;
        }

        static bool InBox(Vector2 p, Shape box) => p.x >= box.min.x && p.x <= box.max.x && p.y >= box.min.y && p.y <= box.max.y;

        static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(b - a, c - a), d2 = Cross(b - a, d - a), d3 = Cross(d - c, a - c), d4 = Cross(d - c, b - c);
            return ((d1 > 0) != (d2 > 0)) && ((d3 > 0) != (d4 > 0));
        }

        static bool SegmentBox(Vector2 a, Vector2 b, Shape box)
        {
            if (InBox(a, box) || InBox(b, box)) return true;
            var c = new[] { box.min, new Vector2(box.max.x, box.min.y), box.max, new Vector2(box.min.x, box.max.y) };
            for (int i = 0; i < 4; i++)
            {
                if (SegmentsCross(a, b, c[i], c[(i + 1) % 4])) return true;
            }
            return false;
        }

        static bool Overlaps(Shape x, Shape y)
        {
            if (x.kind > y.kind) (x, y) = (y, x);
            switch (x.kind * 3 + y.kind)
            {
                case 0: return Vector2.Distance(x.center, y.center) <= x.radius + y.radius;
                case 1:
                {
                    var p = new Vector2(Mathf.Clamp(x.center.x, y.min.x, y.max.x), Mathf.Clamp(x.center.y, y.min.y, y.max.y));
                    return Vector2.Distance(p, x.center) <= x.radius;
                }
                case 2: return y.segments.Any(s => Vector2.Distance(ClosestOnSegment(x.center, s.a, s.b), x.center) <= x.radius);
                case 4: return x.min.x <= y.max.x && y.min.x <= x.max.x && x.min.y <= y.max.y && y.min.y <= x.max.y;
                case 5: return y.segments.Any(s => SegmentBox(s.a, s.b, x));
                default: return x.segments.Any(s => y.segments.Any(t => SegmentsCross(s.a, s.b, t.a, t.b)));
            }
        }

        /// <summary>Sends OnTriggerEnter2D to both objects of each pair that begins to overlap.</summary>
        internal static void SendTriggerContacts()
        {
            var live = Live.ToList();
            var shapes = live.ToDictionary(c => c, ShapeOf);
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    var a = live[i];
                    var b = live[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    var ra = a.attachedRigidbody;
                    var rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
                    if (!Overlaps(shapes[a], shapes[b])) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) entered.Add((a, b));
                }
            }
            // Pairs that stop overlapping simply drop out of the set. Unlike the engine, no
            // OnTriggerExit2D, OnTriggerStay2D or collision messages are sent.
            touching = now;
            foreach (var (a, b) in entered)
            {
                if (a.Live && b.Live) Engine.SendToObject(a.gameObject, "OnTriggerEnter2D", b);
                if (a.Live && b.Live) Engine.SendToObject(b.gameObject, "OnTriggerEnter2D", a);
            }
        }

        internal static void ResetState() => touching.Clear();
    }
}
