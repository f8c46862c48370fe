// Stand-in for Unity's 2D physics: box and circle colliders (offset, isTrigger, layer), raycasts,
// circle casts, IsTouching, and trigger messages sent on each fixed step. No rigid-body dynamics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal Vector2 Center => (Vector2)transform.TransformPoint(offset);
        internal abstract bool Contains(Vector2 p);
        internal abstract float? RayEntry(Vector2 origin, Vector2 dir);
        internal abstract (Vector2 min, Vector2 max) Bounds();
        internal abstract bool OverlapsCircle(Vector2 c, float r);
        /// <summary>
        /// Measured on the current geometry at each call. Unity answers from contacts recorded at
        /// the last physics step.
        /// </summary>
        public bool IsTouching(Collider2D other) => other != null && Physics2D.Overlap(this, other);
        internal bool Usable => !destroyed && enabledField && gameObject.activeInHierarchy && gameObject.live;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        /// <summary>
        /// The bounds are axis-aligned and ignore the transform's rotation. Unity's BoxCollider2D
        /// turns with its transform.
        /// </summary>
        internal override (Vector2, Vector2) Bounds()
        {
            var s = transform.lossyScale; var c = Center;
            var h = new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2);
            return (c - h, c + h);
        }
        internal override bool Contains(Vector2 p) { var (a, b) = Bounds(); return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y; }
        internal override float? RayEntry(Vector2 o, Vector2 d)
        {
            var (a, b) = Bounds();
            float tmin = 0, tmax = float.MaxValue;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, lo = i == 0 ? a.x : a.y, hi = i == 0 ? b.x : b.y;
                if (Math.Abs(di) < 1e-8) { if (oi < lo || oi > hi) return null; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { var x = t1; t1 = t2; t2 = x; }
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return null;
            }
            return tmin;
        }
        internal override bool OverlapsCircle(Vector2 c, float r)
        {
            var (a, b) = Bounds();
            var q = new Vector2(Mathf.Clamp(c.x, a.x, b.x), Mathf.Clamp(c.y, a.y, b.y));
            return (q - c).magnitude <= r;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float R { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal override (Vector2, Vector2) Bounds() { var c = Center; return (c - Vector2.one * R, c + Vector2.one * R); }
        internal override bool Contains(Vector2 p) => (p - Center).magnitude <= R;
        internal override float? RayEntry(Vector2 o, Vector2 d)
        {
            if (Contains(o)) return 0;
            var m = o - Center; float b = Vector2.Dot(m, d), c = Vector2.Dot(m, m) - R * R;
            float disc = b * b - c;
            if (disc < 0) return null;
            float t = -b - (float)Math.Sqrt(disc);
            return t < 0 ? (float?)null : t;
        }
        internal override bool OverlapsCircle(Vector2 c, float r) => (c - Center).magnitude <= r + R;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        static LayerMask() { names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI"; names[8] = "Shootable"; }
        public int value;
        public static int NameToLayer(string n) => Array.IndexOf(names, n);
        public static int GetMask(params string[] layers) { int m = 0; foreach (var l in layers) { int i = NameToLayer(l); if (i >= 0) m |= 1 << i; } return m; }
        public static implicit operator int(LayerMask m) => m.value;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<Collider2D> All() => Host.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider2D>().Where(c => c.Usable).ToList();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var d = direction.normalized;
            if (d == Vector2.zero) return new RaycastHit2D[0];
            var hits = new List<RaycastHit2D>();
            foreach (var c in All())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var t = c.RayEntry(origin, d);
                if (t.HasValue && t.Value <= distance) hits.Add(new RaycastHit2D { collider = c, distance = t.Value, point = origin + d * t.Value });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>The game casts with a zero direction, which is an overlap test: every collider within the radius.</summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            // Direction and distance are ignored, unlike Unity, which sweeps the circle along the
            // direction. Every hit reports the origin as its point and 0 as its distance.
            return All().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapsCircle(origin, radius))
                .Select(c => new RaycastHit2D { collider = c, point = origin, distance = 0 }).ToArray();
        }

        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            if (!a.Usable || !b.Usable || ReferenceEquals(a, b)) return false;
            if (b is CircleCollider2D cb) return a.OverlapsCircle(cb.Center, cb.R);
            if (a is CircleCollider2D ca) return b.OverlapsCircle(ca.Center, ca.R);
            var (amin, amax) = a.Bounds(); var (bmin, bmax) = b.Bounds();
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y;
        }

        /// <summary>One fixed step: OnTriggerEnter2D for new overlaps, OnTriggerStay2D for lasting ones, OnTriggerExit2D for ended ones.</summary>
        internal static void Step()
        {
            var cols = All().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var a = cols[i]; var b = cols[j];
                    // A pair needs only one trigger here. Unity also requires a Rigidbody2D on one
                    // of the two colliders before it sends trigger messages.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (ReferenceEquals(a.gameObject, b.gameObject)) continue;
                    if (Overlap(a, b)) now.Add((a, b));
                }
            foreach (var p in now)
            {
                bool enter = !touching.Contains(p);
                Send(p.Item1, p.Item2, enter ? "OnTriggerEnter2D" : "OnTriggerStay2D");
                Send(p.Item2, p.Item1, enter ? "OnTriggerEnter2D" : "OnTriggerStay2D");
            }
            foreach (var p in touching.Where(p => !now.Contains(p)).ToList())
            {
                if (p.Item1.Usable) Send(p.Item1, p.Item2, "OnTriggerExit2D");
                if (p.Item2.Usable) Send(p.Item2, p.Item1, "OnTriggerExit2D");
            }
            touching.Clear();
            foreach (var p in now) touching.Add(p);
        }

        static void Send(Collider2D to, Collider2D other, string message)
        {
            if (!to.Usable) return;
            foreach (var mb in to.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                // Disabled behaviours are skipped, although Unity sends trigger messages to
                // disabled MonoBehaviours as well.
                if (mb.destroyed || !mb.enabledField || !mb.started && !mb.awoken) continue;
                var m = Reflect.Method(mb.GetType(), message);
                if (m != null) Host.Guard(() => m.Invoke(mb, new object[] { other }));
            }
        }

        internal static void Forget(GameObject go) => touching.RemoveWhere(p => ReferenceEquals(p.Item1.gameObject, go) || ReferenceEquals(p.Item2.gameObject, go));
        internal static void Reset() => touching.Clear();
    }
}
