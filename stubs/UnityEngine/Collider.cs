// Engine stand-in (not Unity's code): colliders. Each shape is a core (point, segment or box) grown by a
// radius; the physics world tests overlaps, rays and spheres against these.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        /// <summary>The first Rigidbody on this object or up its parents.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        /// <summary>The world box around the shape.</summary>
        public Bounds bounds
        {
            // Unity gives an empty box here while the collider is disabled or its object is
            // inactive, but this stub always builds the box from the shape.
            get
            {
                Bounds b = CoreBounds();
                b.extents += Vector3.one * CoreRadius;
                return b;
            }
        }

        internal bool IsLive { get { return m_live && enabled && !m_destroyed && IsShape; } }

        /// <summary>False for parts (wheels) that the world's overlap and ray tests skip.</summary>
        internal virtual bool IsShape { get { return true; } }

        /// <summary>The point of the core nearest to p (world).</summary>
        internal virtual Vector3 CoreClosest(Vector3 p) { return transform.position; }

        internal virtual float CoreRadius { get { return 0f; } }

        internal virtual Bounds CoreBounds() { return new Bounds(CoreClosest(transform.position), Vector3.zero); }

        /// <summary>Distance from p to the surface; zero or less inside.</summary>
        internal float Distance(Vector3 p) { return (p - CoreClosest(p)).magnitude - CoreRadius; }

        internal float MaxScale()
        {
            Vector3 s = transform.lossyScale;
            return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        internal override void OnEngineEnable() { PhysicsWorld.Add(this); }

        internal override void OnEngineDisable() { PhysicsWorld.Remove(this); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        internal override Vector3 CoreClosest(Vector3 p) { return transform.TransformPoint(center); }

        internal override float CoreRadius { get { return radius * MaxScale(); } }
    }

    /// <summary>
    /// In this stub MeshCollider derives from this class, so GetComponent&lt;BoxCollider&gt;() can
    /// return a mesh collider. Unity's MeshCollider derives from Collider directly, so it never
    /// does.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        internal virtual Bounds LocalBox { get { return new Bounds(center, size); } }

        internal override Vector3 CoreClosest(Vector3 p)
        {
            Bounds box = LocalBox;
            Vector3 l = transform.InverseTransformPoint(p) - box.center, e = box.extents;
            l = new Vector3(Mathf.Clamp(l.x, -e.x, e.x), Mathf.Clamp(l.y, -e.y, e.y), Mathf.Clamp(l.z, -e.z, e.z));
            return transform.TransformPoint(box.center + l);
        }

        internal override Bounds CoreBounds()
        {
            Bounds box = LocalBox;
            Bounds world = new Bounds(transform.TransformPoint(box.center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                world.Encapsulate(transform.TransformPoint(box.center + Vector3.Scale(box.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
            return world;
        }
    }

    /// <summary>Stands as the box of its mesh's bounds.</summary>
    public class MeshCollider : BoxCollider
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>
        /// The box shape here does not depend on this flag. Unity uses the convex hull when it is
        /// true and the mesh's own triangles when it is false.
        /// </summary>
        public bool convex { get; set; }

        internal override Bounds LocalBox { get { return sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        /// <summary>0, 1, 2: the local X, Y or Z axis.</summary>
        public int direction { get; set; } = 1;

        internal override float CoreRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                s[direction] = 0f;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        void Segment(out Vector3 a, out Vector3 b)
        {
            Vector3 axis = Vector3.zero;
            axis[direction] = height * 0.5f;
            Vector3 tipA = transform.TransformPoint(center + axis), tipB = transform.TransformPoint(center - axis);
            float half = Mathf.Max(0f, (tipA - tipB).magnitude * 0.5f - CoreRadius);
            Vector3 mid = (tipA + tipB) * 0.5f, dir = (tipA - tipB).normalized;
            a = mid + dir * half;
            b = mid - dir * half;
        }

        internal override Vector3 CoreClosest(Vector3 p)
        {
            Segment(out Vector3 a, out Vector3 b);
            Vector3 ab = b - a;
            float len2 = ab.sqrMagnitude;
            return len2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        internal override Bounds CoreBounds()
        {
            Segment(out Vector3 a, out Vector3 b);
            Bounds box = new Bounds(a, Vector3.zero);
            box.Encapsulate(b);
            return box;
        }
    }
}
