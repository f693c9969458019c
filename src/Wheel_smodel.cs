using System;
using UnityEngine;

/// <summary>
/// One wheel of a car physics controller as the car's other parts read it: its collider and
/// graphic, its steering setup and the state that the controller works out each fixed step.
/// Each controller keeps its own serialized subclass.
/// </summary>
[Serializable]
public abstract class Wheel_smodel
{
    #region Setup
    public abstract Transform graphicTransform { get; }
    public abstract WheelCollider wCollid { get; }
    public abstract SteeringMode steerMode { get; }
    public abstract bool isSteer { get; }
    public abstract bool isInverseSteer { get; }
    public abstract bool isDriftSteer { get; }
    public abstract bool isFront { get; }
    public abstract bool isHandbrake { get; }
    #endregion

    #region State
    public abstract Vector3 currRigVelocity { get; }
    public abstract Vector2 currLocalRigVelocity { get; }
    public abstract Vector3 wUp { get; }
    public abstract Vector3 wForward { get; }
    public abstract Vector3 wRight { get; }
    public abstract Vector3 basePoint { get; }
    public abstract float steerAngle { get; }
    public abstract float currAngularSpeed { get; }
    public abstract float slip { get; }
    public abstract bool isGrounded { get; }
    #endregion
}
