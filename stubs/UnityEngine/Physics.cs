// Stand-in for the Unity engine (UnityEngine): 2D rigidbodies moving by velocity, box colliders sending OnTriggerEnter2D, and 3D physics that finds nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum ForceMode { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public bool isKinematic;   // moved only by its transform or velocity: forces do nothing
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!isKinematic) velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.deltaTime;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
        public virtual Bounds bounds => new Bounds(transform.position + (Vector3)offset, Vector3.zero);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                var c = transform.position + Vector3.Scale(s, offset);
                return new Bounds(c, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() => touching.Clear();

        /// <summary>
        /// Unlike Unity's 2D physics, bodies here have no gravity, drag or collision response. Only
        /// their velocity moves them, and overlaps only raise events.
        /// </summary>
        internal static void Step()
        {
            var live = Engine.objects.Where(g => g.activeInHierarchy).ToList();
            foreach (var rb in live.SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
                if (!rb.destroyed && rb.velocity.sqrMagnitude > 0)
                    rb.transform.position += (Vector3)(rb.velocity * Time.deltaTime);
            var cols = live.SelectMany(g => g.components.OfType<BoxCollider2D>()).Where(c => c.enabled && !c.destroyed).ToList();
            var bounds = cols.Select(c => c.bounds).ToArray();
            var moving = cols.Select(c => c.attachedRigidbody != null).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    // Every overlapping pair gets OnTriggerEnter2D whatever isTrigger says. Unity
                    // sends it only when at least one collider is a trigger, and sends
                    // OnCollisionEnter2D otherwise.
                    if ((!moving[i] && !moving[j]) || ReferenceEquals(a.gameObject, b.gameObject)) continue;
                    Bounds x = bounds[i], y = bounds[j];
                    if (!(x.min.x < y.max.x && y.min.x < x.max.x && x.min.y < y.max.y && y.min.y < x.max.y)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) entered.Add((a, b));
                }
            touching = now;
            foreach (var (a, b) in entered)
            {
                foreach (var mb in a.gameObject.components.OfType<MonoBehaviour>().ToList()) if (!a.destroyed) Engine.Send(mb, "OnTriggerEnter2D", b);
                foreach (var mb in b.gameObject.components.OfType<MonoBehaviour>().ToList()) if (!b.destroyed) Engine.Send(mb, "OnTriggerEnter2D", a);
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += mode == ForceMode.Impulse ? force / mass : force / mass * Time.deltaTime;
    }

    public class Collider : Component { }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>
        /// This stub never hits anything and always returns false with an empty hit, unlike Unity,
        /// which tests the ray against scene colliders.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default; return false; }
    }
}
