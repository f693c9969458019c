using UnityEngine;

namespace LorbeNix
{
    /// <summary>
    /// Scene gizmos beyond the engine's own.
    /// </summary>
    public static class DGizmos
    {
        /// <summary>
        /// The vector as a line from origin, with an arrow head of arrowSize at its tip.
        /// </summary>
        public static void DrawVector(Vector3 origin, Vector3 vector, float arrowSize)
        {
            Vector3 tip = origin + vector;
            Gizmos.DrawLine(origin, tip);
            if (vector.sqrMagnitude <= 0f)
            {
                return;
            }
            Vector3 back = -vector.normalized * arrowSize;
            Vector3 side = Vector3.Cross(vector, Vector3.up).sqrMagnitude > 0f ? Vector3.Cross(vector, Vector3.up).normalized : Vector3.right;
            Gizmos.DrawLine(tip, tip + back + side * arrowSize * 0.5f);
            Gizmos.DrawLine(tip, tip + back - side * arrowSize * 0.5f);
        }
    }
}
