// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter and Mesh (Unity engine, not available here): material slots, property blocks and world bounds; nothing is drawn.
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, which has an array of materials, a renderer holds a single material slot. Its
    /// world bounds are the mesh bounds of a MeshFilter, or a unit box when there is none, carried
    /// through the transform.
    /// </summary>
    public class Renderer : Component
    {
        Material m_Shared;
        Material m_Instance;
        MaterialPropertyBlock m_Block;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => m_Shared;
            set => m_Shared = value;
        }

        // Like Unity, reading material gives this renderer its own copy of the shared one (once).
        public Material material
        {
            get
            {
                if (m_Shared == null)
                {
                    return null;
                }
                if (!ReferenceEquals(m_Shared, m_Instance))
                {
                    m_Instance = new Material(m_Shared) { name = m_Shared.name + " (Instance)" };
                    m_Shared = m_Instance;
                }
                return m_Instance;
            }
            set => m_Shared = value;
        }

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Vector3 c = local.center, e = local.extents;
                var b = new Bounds(transform.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    b.Encapsulate(transform.TransformPoint(c + corner));
                }
                return b;
            }
        }

        Bounds LocalBounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_Block = new MaterialPropertyBlock();
            if (properties != null)
            {
                m_Block.CopyFrom(properties);
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (m_Block != null)
            {
                dest.CopyFrom(m_Block);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>
    /// SkinnedMeshRenderer has none of Unity's mesh or bone members, so its bounds also come from a
    /// MeshFilter.
    /// </summary>
    public class SkinnedMeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }
}
