// Stand-in for UnityEngine.Collider / BoxCollider / CapsuleCollider (Unity engine, not available here): shapes approximated by world AABBs.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                WorldBox(out Vector3 min, out Vector3 max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal abstract void LocalBox(out Vector3 center, out Vector3 extents);

        /// <summary>
        /// The world box encloses the eight transformed corners of the local box, so a rotated
        /// capsule gets looser bounds here than in Unity.
        /// </summary>
        internal void WorldBox(out Vector3 min, out Vector3 max)
        {
            LocalBox(out Vector3 c, out Vector3 e);
            min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = transform.TransformPoint(new Vector3(c.x + ((i & 1) == 0 ? -e.x : e.x), c.y + ((i & 2) == 0 ? -e.y : e.y), c.z + ((i & 4) == 0 ? -e.z : e.z)));
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        internal override void LocalBox(out Vector3 c, out Vector3 e)
        {
            c = center;
            e = size * 0.5f;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override void LocalBox(out Vector3 c, out Vector3 e)
        {
            c = center;
            float r = Mathf.Abs(radius), h = Mathf.Max(Mathf.Abs(height) * 0.5f, r);
            e = new Vector3(direction == 0 ? h : r, direction == 1 ? h : r, direction == 2 ? h : r);
        }
    }
}
