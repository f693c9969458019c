using UnityEngine;

namespace LorbeNix
{
    /// <summary>
    /// The cars' desired-speed rules, run each physics step: every rate is refHighSpeed (m/s)
    /// reached or lost in the given number of seconds.
    /// </summary>
    public static class DriveUtil
    {
        /// <summary>
        /// From pedals: braking takes the speed towards 0 at the brake rate; throttle (accelAmount
        /// -1..1) speeds up at the accel rate, or at the brake rate while against the current
        /// direction; with neither the car coasts down to 0 at the freewheel rate.
        /// </summary>
        public static void UpdateDesiredSpeed(ref float desiredSpeed, ref float accelAmount, ref float brakeAmount,
                                              ref float accelTime, ref float brakeTime, ref float freewheelBrakeTime, float refHighSpeed)
        {
            float accelRate = refHighSpeed / accelTime;
            float brakeRate = refHighSpeed / brakeTime;
            float freewheelRate = refHighSpeed / freewheelBrakeTime;
            float dt = Time.deltaTime;

            if (brakeAmount > 0f)
            {
                desiredSpeed = TowardsZero(desiredSpeed, brakeAmount * brakeRate * dt);
            }
            else if (accelAmount > 0f)
            {
                desiredSpeed += accelAmount * (desiredSpeed >= 0f ? accelRate : brakeRate) * dt;
            }
            else if (accelAmount < 0f)
            {
                desiredSpeed += accelAmount * (desiredSpeed <= 0f ? accelRate : brakeRate) * dt;
            }
            else
            {
                desiredSpeed = TowardsZero(desiredSpeed, freewheelRate * dt);
            }
        }

        /// <summary>
        /// Towards a target speed: faster at the accel rate, slower (or reversing) at the brake
        /// rate, never passing the target.
        /// </summary>
        public static void UpdateDesiredSpeed(ref float desiredSpeed, ref float targetSpeed, ref float accelTime, ref float brakeTime, float refHighSpeed)
        {
            bool speedingUp = DMathf.SameSign(desiredSpeed, targetSpeed) && Mathf.Abs(targetSpeed) > Mathf.Abs(desiredSpeed);
            float step = refHighSpeed / (speedingUp ? accelTime : brakeTime) * Time.deltaTime;
            float diff = targetSpeed - desiredSpeed;
            desiredSpeed = Mathf.Abs(diff) <= step ? targetSpeed : desiredSpeed + Mathf.Sign(diff) * step;
        }

        private static float TowardsZero(float speed, float step)
        {
            if (speed > 0f)
            {
                return Mathf.Max(0f, speed - step);
            }
            return Mathf.Min(0f, speed + step);
        }
    }
}
