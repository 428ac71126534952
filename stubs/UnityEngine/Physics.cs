// Stand-in for Unity's 2D physics: bodies fall by gravity and move by their velocity each frame,
// colliders are axis-aligned boxes, and Raycast tests a segment against them. Contacts are not
// simulated: the host sends the contact messages (Collision2D has a public constructor for that).
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4
    }

    public class PhysicsMaterial2D : Object
    {
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float rotation { get; set; }
        public float mass { get; set; } = 1;
        public float gravityScale { get; set; } = 1;
        public bool isKinematic { get; set; }
        public bool simulated { get; set; } = true;
        public RigidbodyConstraints2D constraints { get; set; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1 : Time.deltaTime);
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(force, mode);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        internal virtual Vector2 Size => Vector2.zero;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        internal override Vector2 Size => size;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Vector2 Size => new Vector2(radius * 2, radius * 2);
    }

    public class Collision2D
    {
        public Collision2D(GameObject other)
        {
            gameObject = other;
        }

        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
        public Collider2D collider => gameObject.GetComponent<Collider2D>();
        public Rigidbody2D rigidbody => gameObject.GetComponentInParent<Rigidbody2D>();
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                case "Wall": return 8;
                default: return -1;
            }
        }
    }

    public static class Physics2D
    {
        public const float Gravity = -9.81f;

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D rb in World.Components<Rigidbody2D>().ToList())
            {
                if (rb.simulated && !rb.isKinematic && rb.gameObject.activeInHierarchy)
                {
                    rb.velocity += new Vector2(0, Gravity * rb.gravityScale * dt);
                    rb.transform.position += (Vector3)(rb.velocity * dt);
                }
            }
        }

        /// <summary>The nearest enabled collider on the mask's layers that the segment from origin touches.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            RaycastHit2D best = default(RaycastHit2D);
            foreach (Collider2D c in World.Components<Collider2D>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                Vector3 scale = c.transform.localScale;
                Vector2 half = new Vector2(c.Size.x * Mathf.Abs(scale.x), c.Size.y * Mathf.Abs(scale.y)) / 2;
                Vector2 center = c.transform.position;
                float enter = 0;
                float exit = distance;
                if (Slab(origin.x, d.x, center.x - half.x, center.x + half.x, ref enter, ref exit)
                    && Slab(origin.y, d.y, center.y - half.y, center.y + half.y, ref enter, ref exit)
                    && (best.collider == null || enter < best.distance))
                {
                    best = new RaycastHit2D { collider = c, distance = enter };
                }
            }
            return best;
        }

        private static bool Slab(float start, float dir, float min, float max, ref float enter, ref float exit)
        {
            if (Mathf.Abs(dir) < 1e-6f)
            {
                return start >= min && start <= max;
            }
            float t1 = (min - start) / dir;
            float t2 = (max - start) / dir;
            enter = Mathf.Max(enter, Mathf.Min(t1, t2));
            exit = Mathf.Min(exit, Mathf.Max(t1, t2));
            return enter <= exit;
        }
    }
}
