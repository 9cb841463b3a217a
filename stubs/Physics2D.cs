// Stand-in for the game engine's 2D physics (UnityEngine): axis-aligned boxes only. Each step moves
// the bodies, pushes them out of solid colliders that have no moving body, and sends trigger and
// collision messages for the pairs that began or stopped touching.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 size = new Vector2(1f, 1f);
        public Vector2 offset;

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.localScale;
                return new Bounds
                {
                    center = transform.position + new Vector3(offset.x * scale.x, offset.y * scale.y, 0f),
                    extents = new Vector3(Math.Abs(scale.x) * size.x / 2f, Math.Abs(scale.y) * size.y / 2f, 0f)
                };
            }
        }
    }

    public class BoxCollider2D : Collider2D { }

    public class EdgeCollider2D : Collider2D { }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public float gravityScale = 1f;
        internal Vector2? moveTo;

        public void MovePosition(Vector2 position) => moveTo = position;

        public int GetContacts(ContactPoint2D[] contacts) => Physics2D.Contacts(this, contacts);
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        const float Touch = 0.01f;
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static Vector2 gravity = new Vector2(0f, -9.81f);

        public static LayerMask GetLayerCollisionMask(int layer) => -1;

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end)
        {
            var hit = new RaycastHit2D();
            float nearest = float.MaxValue;
            foreach (Collider2D c in Colliders().Where(c => !c.isTrigger))
            {
                Bounds b = c.bounds;
                float enter = 0f, leave = 1f;
                bool holdsStart = Math.Abs(start.x - b.center.x) <= b.extents.x && Math.Abs(start.y - b.center.y) <= b.extents.y;
                if (!holdsStart && Slab(start.x, end.x - start.x, b.center.x, b.extents.x, ref enter, ref leave)
                    && Slab(start.y, end.y - start.y, b.center.y, b.extents.y, ref enter, ref leave) && enter < nearest)
                {
                    nearest = enter;
                    hit.collider = c;
                }
            }
            return hit;
        }

        static bool Slab(float from, float delta, float center, float extent, ref float enter, ref float leave)
        {
            if (Math.Abs(delta) < 1e-9f)
            {
                return Math.Abs(from - center) <= extent;
            }
            float a = (center - extent - from) / delta, b = (center + extent - from) / delta;
            enter = Math.Max(enter, Math.Min(a, b));
            leave = Math.Min(leave, Math.Max(a, b));
            return enter <= leave;
        }

        static List<Collider2D> Colliders() =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();

        static bool Moving(GameObject o) => o.GetComponent<Rigidbody2D>() is Rigidbody2D body && body.bodyType != RigidbodyType2D.Static;

        // How far two boxes overlap on each axis; below zero they are apart.
        static Vector2 Overlap(Collider2D a, Collider2D b)
        {
            Bounds p = a.bounds, q = b.bounds;
            return new Vector2(p.extents.x + q.extents.x - Math.Abs(p.center.x - q.center.x),
                p.extents.y + q.extents.y - Math.Abs(p.center.y - q.center.y));
        }

        static Vector2 Normal(Collider2D own, Collider2D other)
        {
            Vector2 overlap = Overlap(own, other);
            Vector3 away = own.bounds.center - other.bounds.center;
            return overlap.x < overlap.y ? new Vector2(Mathf.Sign(away.x), 0f) : new Vector2(0f, Mathf.Sign(away.y));
        }

        internal static int Contacts(Rigidbody2D body, ContactPoint2D[] contacts)
        {
            List<Collider2D> all = Colliders().Where(c => !c.isTrigger).ToList();
            int count = 0;
            foreach (Collider2D own in all.Where(c => c.gameObject == body.gameObject))
            {
                foreach (Collider2D other in all.Where(c => c.gameObject != body.gameObject))
                {
                    Vector2 overlap = Overlap(own, other);
                    if (count < contacts.Length && overlap.x >= -Touch && overlap.y >= -Touch)
                    {
                        contacts[count++].normal = Normal(own, other);
                    }
                }
            }
            return count;
        }

        internal static void Step()
        {
            List<Collider2D> all = Colliders();
            foreach (Rigidbody2D body in Engine.objects.ToArray().Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null && b.bodyType != RigidbodyType2D.Static))
            {
                if (body.bodyType == RigidbodyType2D.Dynamic)
                {
                    body.velocity += gravity * body.gravityScale * Time.fixedDeltaTime;
                }
                body.transform.position = body.moveTo ?? (Vector2)body.transform.position + body.velocity * Time.fixedDeltaTime;
                body.moveTo = null;

                foreach (Collider2D own in all.Where(c => c.gameObject == body.gameObject && !c.isTrigger))
                {
                    foreach (Collider2D other in all.Where(c => !c.isTrigger && !Moving(c.gameObject)))
                    {
                        Vector2 overlap = Overlap(own, other);
                        if (overlap.x > 1e-5f && overlap.y > 1e-5f)
                        {
                            Vector2 normal = Normal(own, other);
                            body.transform.position += (Vector3)(normal * Math.Min(overlap.x, overlap.y));
                            if (normal.x != 0f) body.velocity.x = 0f;
                            else body.velocity.y = 0f;
                        }
                    }
                }
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (Collider2D a in all)
            {
                foreach (Collider2D b in all.Where(b => b.id > a.id && b.gameObject != a.gameObject && (Moving(a.gameObject) || Moving(b.gameObject))))
                {
                    Vector2 overlap = Overlap(a, b);
                    if (overlap.x >= -Touch && overlap.y >= -Touch)
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)))
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Engine.Send(a.gameObject, "OnTriggerEnter2D", b);
                    Engine.Send(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    Engine.Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b });
                    Engine.Send(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a });
                }
            }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p) && !p.Item1.destroyed && !p.Item2.destroyed && (p.Item1.isTrigger || p.Item2.isTrigger)))
            {
                Engine.Send(a.gameObject, "OnTriggerExit2D", b);
                Engine.Send(b.gameObject, "OnTriggerExit2D", a);
            }
            touching = now;
        }

        internal static void Reset() => touching.Clear();
    }
}
