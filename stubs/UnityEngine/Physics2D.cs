// Stand-in for UnityEngine's 2D physics types (Collider2D, BoxCollider2D, CircleCollider2D, Rigidbody2D,
// Collision2D, Physics2D): holders of their settings. Nothing moves or collides by itself; Physics2D
// queries answer from the colliders' shapes where they stand now.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        /// <summary>The Rigidbody2D on this object or its nearest parent holding one.</summary>
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>Center of the shape in world space (position plus the scaled offset).</summary>
        internal Vector2 WorldCenter
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 p = transform.position;
                return new Vector2(p.x + offset.x * scale.x, p.y + offset.y * scale.y);
            }
        }

        /// <summary>Whether this shape reaches within radius of point (rotation ignored).</summary>
        internal virtual bool OverlapsCircle(Vector2 point, float radius) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override bool OverlapsCircle(Vector2 point, float radius)
        {
            Vector3 scale = transform.lossyScale;
            Vector2 center = WorldCenter;
            float halfW = Mathf.Abs(size.x * scale.x) * 0.5f;
            float halfH = Mathf.Abs(size.y * scale.y) * 0.5f;
            float nearestX = Mathf.Clamp(point.x, center.x - halfW, center.x + halfW);
            float nearestY = Mathf.Clamp(point.y, center.y - halfH, center.y + halfH);
            float dx = point.x - nearestX;
            float dy = point.y - nearestY;
            return dx * dx + dy * dy <= radius * radius;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override bool OverlapsCircle(Vector2 point, float otherRadius)
        {
            Vector3 scale = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            float reach = r + otherRadius;
            return (WorldCenter - point).sqrMagnitude <= reach * reach;
        }
    }

    public class Rigidbody2D : Component
    {
        public float gravityScale { get; set; } = 1f;
        /// <summary>Degrees per second.</summary>
        public float angularVelocity { get; set; }
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    /// <summary>What OnCollisionEnter2D receives; filled by whoever reports the contact.</summary>
    public class Collision2D
    {
        public Collider2D collider { get; set; }
        public Rigidbody2D rigidbody { get; set; }
        public Vector2 relativeVelocity { get; set; }
        public ContactPoint2D[] contacts { get; set; } = new ContactPoint2D[0];

        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics2D
    {
        /// <summary>Enabled colliders on active objects whose shape reaches within radius of point.</summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            var hits = new List<Collider2D>();
            // FindObjectsOfType gives only live components on active objects.
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (collider.enabled && collider.OverlapsCircle(point, radius))
                {
                    hits.Add(collider);
                }
            }
            return hits.ToArray();
        }
    }
}
