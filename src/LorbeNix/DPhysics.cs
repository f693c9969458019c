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

        /// <summary>
        /// A wheel friction curve with the points and stiffness given.
        /// </summary>
        public static WheelFrictionCurve WheelFrictionCurve(float extremumSlip, float extremumValue, float asymptoteSlip, float asymptoteValue, float stiffness)
        {
            WheelFrictionCurve curve = new WheelFrictionCurve();
            curve.extremumSlip = extremumSlip;
            curve.extremumValue = extremumValue;
            curve.asymptoteSlip = asymptoteSlip;
            curve.asymptoteValue = asymptoteValue;
            curve.stiffness = stiffness;
            return curve;
        }
    }
}
