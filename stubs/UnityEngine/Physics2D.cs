// Stand-in for the engine's 2D physics: bodies moved by velocity, box overlaps raising trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        internal Vector2 force;
        public Vector2 velocity;
        public bool isKinematic;
        public float drag;

        public void AddForce(Vector2 force) => this.force += force;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal Rigidbody2D attachedRigidbody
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
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        // The world bound of the box, rotated with its transform.
        internal Rect Bounds()
        {
            var s = transform.lossyScale;
            var rot = transform.rotation;
            Vector3 centre = transform.position + rot * new Vector3(offset.x * s.x, offset.y * s.y, 0);
            Vector3 ax = rot * new Vector3(size.x * s.x / 2, 0, 0);
            Vector3 ay = rot * new Vector3(0, size.y * s.y / 2, 0);
            // Overlaps use this axis-aligned box around the rotated one, so a rotated box reaches
            // further than in Unity, which tests the rotated shape itself.
            float ex = Math.Abs(ax.x) + Math.Abs(ay.x), ey = Math.Abs(ax.y) + Math.Abs(ay.y);
            return new Rect(centre.x - ex, centre.y - ey, ex * 2, ey * 2);
        }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    public static class Physics2D
    {
        static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        internal static void Reset() => touching.Clear();

        public static bool Simulate(float step)
        {
            // Unlike Unity, no gravity is added and overlapping solid boxes are never pushed apart
            // or stopped, so bodies move only by their own velocity and force.
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (!body.isKinematic)
                {
                    body.velocity += body.force * step;
                    body.velocity *= 1 / (1 + step * body.drag);
                }
                body.force = Vector2.zero;
                body.transform.position += (Vector3)(body.velocity * step);
            }

            var boxes = Object.FindObjectsOfType<BoxCollider2D>().Where(b => b.enabled)
                .Select(b => (box: b, body: b.attachedRigidbody, bounds: b.Bounds())).OrderBy(b => b.bounds.xMin).ToArray();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            var entered = new List<(BoxCollider2D, Rigidbody2D, BoxCollider2D, Rigidbody2D)>();
            for (int i = 0; i < boxes.Length; i++)
                for (int j = i + 1; j < boxes.Length && boxes[j].bounds.xMin < boxes[i].bounds.xMax; j++)
                {
                    var (a, ab, ar) = boxes[i];
                    var (b, bb, br) = boxes[j];
                    if (ab == null && bb == null || ab == bb || !Overlap(ar, br)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && (ab == null || ab.isKinematic) && (bb == null || bb.isKinematic)) continue;
                    now.Add((a, b));
                    // Only the first step of an overlap raises a message, while Unity also sends
                    // Stay and Exit messages, which are never sent here.
                    if (!touching.Contains((a, b)) && !touching.Contains((b, a))) entered.Add((a, ab, b, bb));
                }
            touching = now;

            foreach (var (a, ab, b, bb) in entered)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Deliver(a, ab, "OnTriggerEnter2D", b);
                    Deliver(b, bb, "OnTriggerEnter2D", a);
                }
                else
                {
                    Deliver(a, ab, "OnCollisionEnter2D", new Collision2D { gameObject = bb != null ? bb.gameObject : b.gameObject });
                    Deliver(b, bb, "OnCollisionEnter2D", new Collision2D { gameObject = ab != null ? ab.gameObject : a.gameObject });
                }
            }
            return true;
        }

        static bool Overlap(Rect a, Rect b) => a.xMin < b.xMax && b.xMin < a.xMax && a.yMin < b.yMax && b.yMin < a.yMax;

        static void Deliver(Collider2D collider, Rigidbody2D body, string message, object value)
        {
            if (!collider) return;
            collider.gameObject.SendMessage(message, value);
            if (body && body.gameObject != collider.gameObject) body.gameObject.SendMessage(message, value);
        }
    }
}
