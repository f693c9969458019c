using System;
using UnityEngine;

/// <summary>
/// What a car's physics controller tells the rest of the car: speeds, steering, wheels and
/// collisions. The effects, the driver animation, the powers and the car master read it.
/// </summary>
public interface ICarPhysics
{
    float speedKmh { get; }
    float speedMs { get; }
    float accelerationMs2 { get; }
    float desiredSpeedKmh { get; }
    float maxForwardSpeedKmh { get; set; }
    float steerAngle { get; }
    float moveCurveAngle { get; }
    bool isDriveEnable { get; }
    int groundedWheels { get; }
    int wheelCount { get; }

    /// <summary>
    /// Raised on each collision of the car's body, with the car's own rigidbody.
    /// </summary>
    Action<Collision, Rigidbody> onCarCollision { get; set; }

    Wheel_smodel GetWheel(int wheelIndex);
}
