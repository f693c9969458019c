using UnityEngine;

namespace LorbeNix
{
    /// <summary>
    /// Physics helpers for the cars.
    /// </summary>
    public static class DPhysics
    {
        /// <summary>
        /// The change from the current velocity to the target one, cut to maxChange in length.
        /// </summary>
        public static Vector3 CalculateVelocityChange(Vector3 currentVelocity, Vector3 targetVelocity, float maxChange)
        {
            return Vector3.ClampMagnitude(targetVelocity - currentVelocity, maxChange);
        }
    }
}
