// Engine stand-in (not Unity's code): renderers. They keep what the game sets (enabled, materials,
// trail time, line points) and draw nothing.
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_shared = new Material[0];
        bool m_instanced;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_shared.Length > 0 ? m_shared[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_shared.Clone(); }
            set
            {
                m_shared = (Material[])value.Clone();
                m_instanced = false;
            }
        }

        /// <summary>This renderer's own copy of the shared material, made on first use.</summary>
        public Material material
        {
            get { return materials.FirstOrDefault(); }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                if (!m_instanced) m_shared = m_shared.Select(m => m == null ? null : new Material(m)).ToArray();
                m_instanced = true;
                return (Material[])m_shared.Clone();
            }
            set { sharedMaterials = value; }
        }

        /// <summary>A point box at the object's position.</summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>Seconds a trail point lives.</summary>
        public float time { get; set; } = 5f;

        public bool emitting { get; set; } = true;

        public void Clear() { }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_points = new Vector3[2];

        public int positionCount
        {
            get { return m_points.Length; }
            set { System.Array.Resize(ref m_points, value); }
        }

        public void SetPosition(int index, Vector3 position) { m_points[index] = position; }

        public Vector3 GetPosition(int index) { return m_points[index]; }
    }
}
