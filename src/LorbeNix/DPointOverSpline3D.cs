using UnityEngine;

namespace LorbeNix
{
    /// <summary>
    /// Where a target lies relative to a DSpline3D, as filled by DSpline3D.GetPositionOverSpline:
    /// the nearest point on the curve (index, meters, pose) and the target's offset from it. Read
    /// the other values only when isValid is true.
    /// </summary>
    [System.Serializable]
    public class DPointOverSpline3D
    {
        /// <summary>
        /// False when the spline could not be queried.
        /// </summary>
        public bool isValid = false;
        public float continuousIndex;
        /// <summary>
        /// Fraction of the index range (not of the length), 0 at the first node and 1 at the last.
        /// </summary>
        public float pathPercent;
        public float metersFromStart;
        /// <summary>
        /// The nodes of the segment the point lies on.
        /// </summary>
        public int nodeLower;
        public int nodeUpper;
        /// <summary>
        /// The point on the curve and the curve's orientation there.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        /// <summary>
        /// World vector from the point on the curve to the target, with the part along the curve
        /// removed.
        /// </summary>
        public Vector3 offset;

        /// <summary>
        /// The offset in the curve's local axes: x to the right, y up (z stays about 0).
        /// </summary>
        public Vector3 localOffset
        {
            get { return Quaternion.Inverse(rotation) * offset; }
        }

        /// <summary>
        /// The point's position and rotation as a new DVirtualTransform.
        /// </summary>
        public DVirtualTransform vTransform
        {
            get { return new DVirtualTransform(position, rotation); }
        }
    }
}
