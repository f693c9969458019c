using UnityEngine;

namespace LorbeNix
{
    /// <summary>
    /// Vector helpers: signed angles, projection onto a plane and a smoothing filter.
    /// </summary>
    public static class DVector
    {
        /// <summary>
        /// Angle in degrees from one direction to another around the world up: positive turning
        /// right (clockwise seen from above), negative turning left.
        /// </summary>
        public static float SignedAngle(Vector3 from, Vector3 to)
        {
            return SignedAngleOverSurface(from, to, Vector3.up);
        }

        /// <summary>
        /// Both directions are flattened onto the surface with that normal, then the angle between
        /// them is signed around the normal.
        /// </summary>
        public static float SignedAngleOverSurface(Vector3 from, Vector3 to, Vector3 surfaceNormal)
        {
            Vector3 flatFrom = Vector3.ProjectOnPlane(from, surfaceNormal);
            Vector3 flatTo = Vector3.ProjectOnPlane(to, surfaceNormal);
            float angle = Vector3.Angle(flatFrom, flatTo);
            return Vector3.Dot(Vector3.Cross(flatFrom, flatTo), surfaceNormal) < 0 ? -angle : angle;
        }

        /// <summary>
        /// The point moved along the normal onto the plane through planePoint.
        /// </summary>
        public static Vector3 ProjectPointOverPlane(Vector3 point, Vector3 planePoint, Vector3 planeNormal)
        {
            return planePoint + Vector3.ProjectOnPlane(point - planePoint, planeNormal);
        }

        /// <summary>
        /// Puts the value in the ring buffer at bufferIx, moves the index on and returns the mean
        /// of the buffer.
        /// </summary>
        public static Vector3 LowPassFilter(Vector3 value, ref Vector3[] buffer, ref int bufferIx)
        {
            buffer[bufferIx] = value;
            bufferIx = (bufferIx + 1) % buffer.Length;
            Vector3 sum = Vector3.zero;
            for (int i = 0; i < buffer.Length; i++)
            {
                sum += buffer[i];
            }
            return sum / buffer.Length;
        }
    }
}
