// Plain stand-in for Unity's 2D physics (Rigidbody2D, the 2D colliders and joints, Collision2D, ContactPoint2D,
// RaycastHit2D, Physics2D) and the 3D Collider/Collision types that UniRx's triggers name. Nothing is simulated:
// a body keeps what is set and forces add to its velocity; collision and trigger messages arrive through
// SendMessage (the host or a test sends them); Physics2D.Raycast tests the ray against the bounds (AABB) of the
// active, enabled 2D colliders on the mask's layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] float m_Mass = 1f;

        [field: SerializeField] public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get { return bodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
        [field: SerializeField] public bool simulated { get; set; } = true;
        [field: SerializeField] public float gravityScale { get; set; } = 1f;
        public float mass { get { return m_Mass; } }
        /// <summary>1 (Unity derives it from the colliders); used by AddTorque and AddForceAtPosition.</summary>
        public float inertia { get; } = 1f;
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        [field: SerializeField] public Vector2 centerOfMass { get; set; }
        public Vector2 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

        bool Moves { get { return bodyType == RigidbodyType2D.Dynamic && simulated; } }

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (Moves) velocity += force / mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
        }
        public void AddForceAtPosition(Vector2 force, Vector2 position)
        {
            AddForce(force);
            Vector2 r = position - worldCenterOfMass;
            AddTorque(r.x * force.y - r.y * force.x);
        }
        public void AddTorque(float torque)
        {
            if (Moves) angularVelocity += torque / inertia * Mathf.Rad2Deg * Time.fixedDeltaTime;
        }
    }

    public class Collider2D : Behaviour
    {
        /// <summary>Nothing is simulated, so whether the collider is a trigger changes nothing.</summary>
        public bool isTrigger { set { } }
        [field: SerializeField] public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        /// <summary>The shape's points in local space (bounds are their world AABB).</summary>
        internal virtual IEnumerable<Vector2> LocalPoints() { yield return offset; }

        public virtual Bounds bounds
        {
            get
            {
                var t = transform;
                var pts = LocalPoints().Select(p => t.TransformPoint(p)).ToList();
                if (pts.Count == 0) return new Bounds(t.position, Vector3.zero);
                var b = new Bounds(pts[0], Vector3.zero);
                foreach (var p in pts) b.Encapsulate(p);
                return b;
            }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;
        internal override IEnumerable<Vector2> LocalPoints()
        {
            Vector2 h = size * 0.5f, o = offset;
            yield return new Vector2(o.x - h.x, o.y - h.y); yield return new Vector2(o.x + h.x, o.y - h.y);
            yield return new Vector2(o.x - h.x, o.y + h.y); yield return new Vector2(o.x + h.x, o.y + h.y);
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; } = 0.5f;
        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
                return new Bounds(transform.TransformPoint(offset), new Vector3(r * 2, r * 2, 0));
            }
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        [SerializeField] List<Vector2[]> m_Paths = new List<Vector2[]> { new Vector2[0] };

        public Vector2[] points { set { SetPath(0, value); } }
        public int pathCount
        {
            get { return m_Paths.Count; }
            set { while (m_Paths.Count < value) m_Paths.Add(new Vector2[0]); if (value < m_Paths.Count) m_Paths.RemoveRange(value, m_Paths.Count - value); }
        }
        public void SetPath(int index, Vector2[] points)
        {
            if (index >= pathCount) pathCount = index + 1;
            m_Paths[index] = (Vector2[])(points ?? new Vector2[0]).Clone();
        }
        internal override IEnumerable<Vector2> LocalPoints() { return m_Paths.SelectMany(p => p).Select(p => p + offset); }
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        [SerializeField] Vector2[] m_Points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
        internal override IEnumerable<Vector2> LocalPoints() { return m_Points.Select(p => p + offset); }
    }

    public class Joint2D : Behaviour { }

    public class AnchoredJoint2D : Joint2D { }

    public sealed class HingeJoint2D : AnchoredJoint2D { }

    /// <summary>A contact of a Collision2D, built by the host or a test; only its point is read.</summary>
    public struct ContactPoint2D
    {
        public ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider = null, Collider2D otherCollider = null) : this()
        {
            this.point = point;
        }
        public Vector2 point { get; set; }
    }

    /// <summary>What OnCollision*2D receives; built by the host or a test (public constructor and setters).</summary>
    public class Collision2D
    {
        ContactPoint2D[] m_Contacts = new ContactPoint2D[0];

        public Collision2D(Collider2D collider, Collider2D otherCollider, params ContactPoint2D[] contacts)
        {
            this.collider = collider; this.contacts = contacts;
        }

        /// <summary>The other object's collider.</summary>
        public Collider2D collider { get; set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public ContactPoint2D[] contacts { get { return m_Contacts; } set { m_Contacts = value ?? new ContactPoint2D[0]; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return Hits(origin, direction, distance, layerMask).FirstOrDefault();
        }

        // Every hit along the ray, nearest first.
        static RaycastHit2D[] Hits(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            var dir = direction.normalized;
            if (dir == Vector2.zero) return hits.ToArray();
            foreach (var col in Object.FindObjectsOfType<Collider2D>())
            {
                if (!col.enabled || (layerMask & (1 << col.gameObject.layer)) == 0) continue;
                if (RayBox(origin, dir, col.bounds, out float t) && t <= distance)
                    hits.Add(new RaycastHit2D { collider = col, point = origin + dir * t, distance = t });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        // Slab test of the ray against the box in x/y; a ray that starts inside hits at its origin.
        static bool RayBox(Vector2 o, Vector2 d, Bounds b, out float tHit)
        {
            float tMin = 0f, tMax = float.PositiveInfinity;
            tHit = 0;
            for (int i = 0; i < 2; i++)
            {
                float lo = b.min[i], hi = b.max[i], oi = o[i], di = d[i];
                if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tMin) tMin = t1;
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            tHit = tMin;
            return true;
        }
    }

    // 3D types, named by UniRx's triggers and by a Collider look-up in the game; never simulated.
    public class Collider : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
    }

    public class Collision { }
}
