// Stand-in for Unity's 2D physics: bodies fall by gravity and move by their velocity each frame,
// colliders are axis-aligned boxes, and Raycast tests a segment against them. A body with a solid
// collider stops at the face of a solid collider on the Wall layer. Contacts are not simulated:
// the host sends the contact messages (Collision2D has a public constructor for that).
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
        /// <summary>
        /// Step never reads constraints, unlike Unity, where frozen axes and rotation do not move.
        /// </summary>
        public RigidbodyConstraints2D constraints { get; set; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1 : Time.deltaTime);
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            // Position is ignored here, so no torque results, unlike Unity, where a force off the
            // centre of mass also turns the body.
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
                // A kinematic body is skipped entirely here, unlike Unity, where it still moves by
                // its velocity and only gravity and forces are ignored.
                if (rb.simulated && !rb.isKinematic && rb.gameObject.activeInHierarchy)
                {
                    rb.velocity += new Vector2(0, Gravity * rb.gravityScale * dt);
                    Vector2 move = rb.velocity * dt;
                    Collider2D own = rb.GetComponent<Collider2D>();
                    if (own != null && own.enabled && !own.isTrigger)
                    {
                        rb.transform.position += new Vector3(StopAtWall(own, true, move.x), 0);
                        rb.transform.position += new Vector3(0, StopAtWall(own, false, move.y));
                    }
                    else
                    {
                        rb.transform.position += (Vector3)move;
                    }
                }
            }
        }

        /// <summary>The part of a move along one axis that keeps the body's box out of every solid wall box.</summary>
        private static float StopAtWall(Collider2D body, bool alongX, float move)
        {
            foreach (Collider2D wall in World.Components<Collider2D>())
            {
                if (wall == body || !wall.enabled || wall.isTrigger || !wall.gameObject.activeInHierarchy
                    || wall.gameObject.layer != LayerMask.NameToLayer("Wall"))
                {
                    continue;
                }
                Vector2 offset = (Vector2)wall.transform.position - (Vector2)body.transform.position;
                Vector2 reach = HalfSize(body) + HalfSize(wall);
                float across = alongX ? Mathf.Abs(offset.y) - reach.y : Mathf.Abs(offset.x) - reach.x;
                float along = alongX ? offset.x : offset.y;
                float gap = Mathf.Abs(along) - (alongX ? reach.x : reach.y);
                if (across < 0 && along * move > 0 && gap >= -1e-4f && gap < Mathf.Abs(move))
                {
                    move = move > 0 ? Mathf.Max(gap, 0) : -Mathf.Max(gap, 0);
                }
            }
            return move;
        }

        private static Vector2 HalfSize(Collider2D c)
        {
            Vector3 scale = c.transform.localScale;
            return new Vector2(c.Size.x * Mathf.Abs(scale.x), c.Size.y * Mathf.Abs(scale.y)) / 2;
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
                Vector2 half = HalfSize(c);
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
