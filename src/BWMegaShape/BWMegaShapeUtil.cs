namespace BWMegaShape
{
    using UnityEngine;

    /// <summary>
    /// Helpers over the MegaShapes components: stop their rebuilding at runtime and draw a loft's
    /// mesh as wire lines in the editor.
    /// </summary>
    public static class BWMegaShapeUtil
    {
        #region REALTIME
        /// <summary>
        /// The loft stops rebuilding its mesh; the mesh it has stays as it is.
        /// </summary>
        public static void OffMegaLoftRealtime(MegaShapeLoft megaLoft)
        {
            megaLoft.realtime = false;
        }

        /// <summary>
        /// The shape component is switched off, so nothing updates it any more; its knot data stays
        /// readable.
        /// </summary>
        public static void OffMegaShapeRealtime(MegaShape megaShape)
        {
            megaShape.enabled = false;
        }
        #endregion

        #region GIZMOS
        /// <summary>
        /// Draws every triangle edge of the loft's mesh (its MeshFilter) in world space with the
        /// current Gizmos colour; a loft without a mesh draws nothing.
        /// </summary>
        public static void DrawLoftWireMeshGizmo(MegaShapeLoft megaLoft)
        {
            MeshFilter meshFilter = megaLoft.GetComponent<MeshFilter>();
            if (meshFilter == null || meshFilter.sharedMesh == null)
                return;

            Transform loftTransf = megaLoft.transform;
            Vector3[] vertices = meshFilter.sharedMesh.vertices;
            int[] triangles = meshFilter.sharedMesh.triangles;
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = loftTransf.TransformPoint(vertices[triangles[i]]);
                Vector3 b = loftTransf.TransformPoint(vertices[triangles[i + 1]]);
                Vector3 c = loftTransf.TransformPoint(vertices[triangles[i + 2]]);
                Gizmos.DrawLine(a, b);
                Gizmos.DrawLine(b, c);
                Gizmos.DrawLine(c, a);
            }
        }
        #endregion
    }
}
