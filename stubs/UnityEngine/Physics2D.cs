// Stand-in for the Unity engine's 2D physics, not the engine: bodies moved each fixed step, colliders
// as axis-aligned boxes, solid contacts, trigger overlaps, raycasts and layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public bool simulated = true;
        internal Vector2 force;
        internal Vector2? moveTo;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += f;
            else force += f;
        }

        public void MovePosition(Vector2 p) => moveTo = p;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal abstract Vector3 WorldSize();
        public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), WorldSize());
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector3 WorldSize()
        {
            var s = transform.lossyScale;
            return new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector3 WorldSize()
        {
            var s = transform.lossyScale;
            float d = 2 * radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return new Vector3(d, d, 0);
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        internal override Vector3 WorldSize() => bounds.size;

        public override Bounds bounds
        {
            get
            {
                if (points.Length == 0) return new Bounds(transform.position, Vector3.zero);
                var w = points.Select(p => transform.TransformPoint(p + offset)).ToArray();
                float x0 = w.Min(p => p.x), x1 = w.Max(p => p.x), y0 = w.Min(p => p.y), y1 = w.Max(p => p.y);
                return new Bounds(new Vector3((x0 + x1) / 2, (y0 + y1) / 2, 0), new Vector3(x1 - x0, y1 - y0, 0));
            }
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct LayerMask
    {
        // Unity's built-in layers; the project's own are named by the host, as the tag manager does.
        static readonly string[] names = new string[32];
        static LayerMask() { names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI"; }

        public static void SetLayerName(int layer, string name) => names[layer] = name;
        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        const float Touch = 1e-3f;
        static HashSet<(Collider2D, Collider2D)> triggers = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static void Clear() { triggers.Clear(); contacts.Clear(); }

        static bool InSimulation(Collider2D c)
        {
            var body = c.attachedRigidbody;
            return c.enabled && (body == null || body.simulated);
        }

        static (float x, float y) Overlap(Bounds a, Bounds b) => (
            a.extents.x + b.extents.x - Math.Abs(a.center.x - b.center.x),
            a.extents.y + b.extents.y - Math.Abs(a.center.y - b.center.y));

        internal static void Step(float dt)
        {
            var colliders = Engine.Find<Collider2D>().Where(InSimulation).ToArray();
            var bodyOf = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            foreach (var body in Engine.Find<Rigidbody2D>().Where(b => b.simulated).ToArray())
            {
                Vector2 next;
                if (body.moveTo.HasValue) { next = body.moveTo.Value; body.moveTo = null; }
                else
                {
                    body.velocity += (gravity * body.gravityScale + body.force) * dt;
                    next = body.position + body.velocity * dt;
                }
                body.force = Vector2.zero;
                body.position = next;
                foreach (var own in colliders.Where(c => !c.isTrigger && bodyOf[c] == body))
                    foreach (var other in colliders)
                        if (!other.isTrigger && bodyOf[other] != body) PushOut(body, own, other);
            }

            var nowTriggers = new HashSet<(Collider2D, Collider2D)>();
            var nowContacts = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ba = bodyOf[a], bb = bodyOf[b];
                    if ((ba == null && bb == null) || ba == bb) continue;
                    var (ox, oy) = Overlap(a.bounds, b.bounds);
                    if (a.isTrigger || b.isTrigger) { if (ox > 0 && oy > 0) nowTriggers.Add((a, b)); }
                    else if (ox > -Touch && oy > -Touch) nowContacts.Add((a, b));
                }

            foreach (var (a, b) in nowContacts)
            {
                string message = contacts.Contains((a, b)) ? "OnCollisionStay2D" : "OnCollisionEnter2D";
                Send(a, message, Hit(a, b));
                Send(b, message, Hit(b, a));
            }
            foreach (var (a, b) in nowTriggers)
            {
                string message = triggers.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Send(a, message, b);
                Send(b, message, a);
            }
            foreach (var (a, b) in triggers)
                if (!nowTriggers.Contains((a, b))) { Send(a, "OnTriggerExit2D", b); Send(b, "OnTriggerExit2D", a); }
            triggers = nowTriggers;
            contacts = nowContacts;
        }

        static void PushOut(Rigidbody2D body, Collider2D own, Collider2D other)
        {
            Bounds a = own.bounds, b = other.bounds;
            var (ox, oy) = Overlap(a, b);
            if (ox <= 0 || oy <= 0) return;
            if (ox < oy)
            {
                float sign = a.center.x >= b.center.x ? 1 : -1;
                body.position += new Vector2(sign * ox, 0);
                if (body.velocity.x * sign < 0) body.velocity.x = 0;
            }
            else
            {
                float sign = a.center.y >= b.center.y ? 1 : -1;
                body.position += new Vector2(0, sign * oy);
                if (body.velocity.y * sign < 0) body.velocity.y = 0;
            }
        }

        // The contact as the receiver sees it: the other collider, and a normal from it towards the receiver.
        static Collision2D Hit(Collider2D receiver, Collider2D other)
        {
            Bounds a = receiver.bounds, b = other.bounds;
            var (ox, oy) = Overlap(a, b);
            var normal = ox < oy ? new Vector2(a.center.x >= b.center.x ? 1 : -1, 0) : new Vector2(0, a.center.y >= b.center.y ? 1 : -1);
            return new Collision2D { collider = other, contacts = new[] { new ContactPoint2D { normal = normal } } };
        }

        static void Send(Collider2D to, string message, object arg)
        {
            if (!Engine.Live(to.gameObject)) return;
            foreach (var c in to.gameObject.components.ToArray()) (c as MonoBehaviour)?.Send(message, arg);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = ~4)
        {
            var hit = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (var c in Engine.Find<Collider2D>())
            {
                if (!InSimulation(c) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var b = c.bounds;
                float t0 = 0, t1 = distance;
                if (!Slab(origin.x, direction.x, b.min.x, b.max.x, ref t0, ref t1) || !Slab(origin.y, direction.y, b.min.y, b.max.y, ref t0, ref t1)) continue;
                if (t0 < hit.distance) hit = new RaycastHit2D { collider = c, distance = t0 };
            }
            return hit.collider == null ? new RaycastHit2D() : hit;
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            if (a > b) (a, b) = (b, a);
            t0 = Math.Max(t0, a);
            t1 = Math.Min(t1, b);
            return t0 <= t1;
        }
    }
}
