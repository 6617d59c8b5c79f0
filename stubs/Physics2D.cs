// Stands in for Unity's 2D physics, plainest: Rigidbody2D.velocity moves its body; overlapping collider bounds
// (box, circle), where one side has a Rigidbody2D, send OnTriggerEnter2D/OnTriggerExit2D when either collider is
// a trigger, OnCollisionEnter2D otherwise.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        internal Vector3 Center
        {
            get
            {
                var s = transform.lossyScale;
                return transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0);
            }
        }

        internal virtual Vector2 Size { get { return Vector2.zero; } }

        public Bounds bounds { get { var s = Size; return new Bounds(Center, new Vector3(s.x, s.y, 0)); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);

        internal override Vector2 Size
        {
            get { var s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)); }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal float Radius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }

        internal override Vector2 Size { get { return new Vector2(2 * Radius, 2 * Radius); } }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public bool isKinematic { get; set; }

        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }

        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { var e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); }
        }

        /// <summary>
        /// The body jumps at once here; Unity moves it during the next physics step.
        /// </summary>
        public void MovePosition(Vector2 position) { this.position = position; }
    }

    public class Collision2D
    {
        internal Collider2D collider;
        internal GameObject gameObject;
    }

    internal static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() { touching.Clear(); }

        static T Live<T>(GameObject g) where T : Component { return g.components.OfType<T>().FirstOrDefault(c => !c.destroyed); }

        internal static void Step(float dt)
        {
            var live = Engine.Objects.Where(g => g.activeInHierarchy).ToList();
            foreach (var body in live.Select(Live<Rigidbody2D>).Where(b => b != null))
            {
                // Velocity is applied as is, with no gravity, drag or mass, and isKinematic is
                // never read; Unity also pulls dynamic bodies down by gravity and pushes touching
                // solid bodies apart.
                body.position += body.velocity * dt;
                if (body.angularVelocity != 0) body.rotation += body.angularVelocity * dt;
            }
            var colliders = live.SelectMany(g => g.components.OfType<Collider2D>()).Where(c => !c.destroyed && c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Layers are not checked here; Unity skips pairs whose layers are turned off
                    // in the 2D collision matrix.
                    if ((Body(a) != null || Body(b) != null) && Body(a) != Body(b) && Overlap(a, b)) now.Add((a, b));
                }
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList())
            {
                Collider2D a = pair.Item1, b = pair.Item2;
                if (a.isTrigger || b.isTrigger)
                {
                    Engine.Send(a.gameObject, "OnTriggerEnter2D", b, false);
                    Engine.Send(b.gameObject, "OnTriggerEnter2D", a, false);
                }
                else
                {
                    Engine.Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b, gameObject = b.gameObject }, false);
                    Engine.Send(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a, gameObject = a.gameObject }, false);
                }
            }
            // Only trigger pairs report leaving here, and no Stay messages are sent; Unity also
            // sends OnCollisionExit2D, OnTriggerStay2D and OnCollisionStay2D.
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList())
            {
                Collider2D a = pair.Item1, b = pair.Item2;
                if (!(a.isTrigger || b.isTrigger) || !a || !b) continue;
                Engine.Send(a.gameObject, "OnTriggerExit2D", b, false);
                Engine.Send(b.gameObject, "OnTriggerExit2D", a, false);
            }
            touching = now;
        }

        static Rigidbody2D Body(Collider2D c)
        {
            for (var t = c.transform; t != null; t = t.parent)
            {
                var body = Live<Rigidbody2D>(t.gameObject);
                if (body != null) return body;
            }
            return null;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            var ca = a as CircleCollider2D;
            var cb = b as CircleCollider2D;
            if (ca != null && cb != null) return Vector2.Distance(ca.Center, cb.Center) < ca.Radius + cb.Radius;
            if (ca != null || cb != null)
            {
                var circle = ca ?? cb;
                var box = (ca != null ? b : a).bounds;
                var p = circle.Center;
                var nearest = new Vector2(Mathf.Clamp(p.x, box.min.x, box.max.x), Mathf.Clamp(p.y, box.min.y, box.max.y));
                return Vector2.Distance(nearest, p) < circle.Radius;
            }
            Bounds x = a.bounds, y = b.bounds;
            return x.min.x < y.max.x && y.min.x < x.max.x && x.min.y < y.max.y && y.min.y < x.max.y;
        }
    }
}
