using UnityEngine;

namespace LorbeNix
{
    /// <summary>
    /// Cubic Bezier segments between two DVirtualTransform nodes. Each node's forward gives the
    /// curve's direction there: the first control point lies ahead of the "from" node and the
    /// second behind the "to" node. Each handle is smooth * 0.5 * the distance between the nodes
    /// long, so a smooth of 0 gives a straight chord and 2/3 spaces a straight segment evenly.
    /// </summary>
    public static class DBezier
    {
        private const float HandleFactor = 0.5f;

        #region CURVE
        /// <summary>
        /// The handles of the segment as vectors from their nodes: tangentFrom from the "from"
        /// node (along its forward), tangentTo from the "to" node (against its forward).
        /// </summary>
        public static void GetSmoothTangents(DVirtualTransform from, DVirtualTransform to, float smooth, ref Vector3 tangentFrom, ref Vector3 tangentTo)
        {
            float handleLength = Vector3.Distance(from.position, to.position) * smooth * HandleFactor;
            tangentFrom = from.forward * handleLength;
            tangentTo = -to.forward * handleLength;
        }

        /// <summary>
        /// The point at t [0 - 1] of the segment, moved by xyOffset along the curve's own right (x)
        /// and up (y) at t, as given by Bezier4Rotation.
        /// </summary>
        public static Vector3 Bezier4Offset(DVirtualTransform from, DVirtualTransform to, Vector2 xyOffset, float t, float smooth)
        {
            t = Mathf.Clamp01(t);
            Vector3 p1 = Vector3.zero;
            Vector3 p2 = Vector3.zero;
            GetSmoothTangents(from, to, smooth, ref p1, ref p2);
            p1 += from.position;
            p2 += to.position;

            float u = 1.0f - t;
            Vector3 point = (u * u * u * from.position) + (3.0f * u * u * t * p1) + (3.0f * u * t * t * p2) + (t * t * t * to.position);

            if((xyOffset.x != 0.0f) || (xyOffset.y != 0.0f))
            {
                Quaternion rotation = Bezier4Rotation(from, to, t, smooth);
                point += (rotation * Vector3.right * xyOffset.x) + (rotation * Vector3.up * xyOffset.y);
            }
            return point;
        }

        /// <summary>
        /// The orientation at t [0 - 1]: forward along the curve's derivative, up taken from the
        /// nodes' rotations blended by t. Where the derivative is zero (coincident points) the
        /// blended node rotation is returned.
        /// </summary>
        public static Quaternion Bezier4Rotation(DVirtualTransform from, DVirtualTransform to, float t, float smooth)
        {
            t = Mathf.Clamp01(t);
            Vector3 p1 = Vector3.zero;
            Vector3 p2 = Vector3.zero;
            GetSmoothTangents(from, to, smooth, ref p1, ref p2);
            p1 += from.position;
            p2 += to.position;

            float u = 1.0f - t;
            Vector3 derivative = (3.0f * u * u * (p1 - from.position)) + (6.0f * u * t * (p2 - p1)) + (3.0f * t * t * (to.position - p2));
            Quaternion nodesRotation = Quaternion.Slerp(from.rotation, to.rotation, t);

            if(derivative.sqrMagnitude < 1e-10f)
            {
                return nodesRotation;
            }
            return Quaternion.LookRotation(derivative, nodesRotation * Vector3.up);
        }
        #endregion //CURVE

        #region GIZMOS
        /// <summary>
        /// Draws the offset segment as resolution straight lines.
        /// </summary>
        public static void GizmosBezierOffset(DVirtualTransform from, DVirtualTransform to, Vector2 xyOffset, float smooth, int resolution)
        {
            resolution = Mathf.Max(resolution, 1);
            Vector3 last = Bezier4Offset(from, to, xyOffset, 0.0f, smooth);
            for(int i = 1; i <= resolution; i++)
            {
                Vector3 next = Bezier4Offset(from, to, xyOffset, (float)i / resolution, smooth);
                Gizmos.DrawLine(last, next);
                last = next;
            }
        }

        /// <summary>
        /// Draws the offset segment, plus at each sample a line from the centre curve to the offset
        /// point and a unit line along the curve's up, to show how the frame turns.
        /// </summary>
        public static void GizmosBezierOffsetRot(DVirtualTransform from, DVirtualTransform to, Vector2 xyOffset, float smooth, int resolution)
        {
            GizmosBezierOffset(from, to, xyOffset, smooth, resolution);

            resolution = Mathf.Max(resolution, 1);
            for(int i = 0; i <= resolution; i++)
            {
                float t = (float)i / resolution;
                Vector3 center = Bezier4Offset(from, to, Vector2.zero, t, smooth);
                Vector3 point = Bezier4Offset(from, to, xyOffset, t, smooth);
                Gizmos.DrawLine(center, point);
                Gizmos.DrawLine(point, point + (Bezier4Rotation(from, to, t, smooth) * Vector3.up));
            }
        }
        #endregion //GIZMOS
    }
}
