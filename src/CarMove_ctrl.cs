using System;
using UnityEngine;

/// <summary>
/// A car physics controller driven by pedals and steering (accel, brake, handbrake and steer
/// amounts from -1/0 to 1), which an input component sets from onInputUpdate each fixed step.
/// The CarMoveCartoon controllers are its variants.
/// </summary>
public abstract class CarMove_ctrl : MonoBehaviour
{
    #region Events
    /// <summary>
    /// Called at the start of each fixed step for the input component to set the amounts.
    /// </summary>
    public Action onInputUpdate;
    /// <summary>
    /// Called before the physics step's forces are applied.
    /// </summary>
    public Action onPreFixedUpdate;
    /// <summary>
    /// Called after the physics step's forces are applied.
    /// </summary>
    public Action onPostFixedUpdate;
    /// <summary>
    /// Called when the drive is switched on.
    /// </summary>
    public Action onStartCar;
    /// <summary>
    /// Called when the drive is switched off.
    /// </summary>
    public Action onTurnOffCar;
    #endregion

    #region Inputs (-1/0 to 1)
    public abstract float accelAmount { get; set; }
    public abstract float brakeAmount { get; set; }
    public abstract float handbrakeAmount { get; set; }
    public abstract float steerAmount { get; set; }
    public abstract float sidewayHelpAmount { get; set; }
    #endregion

    #region Setup
    public abstract float maxSteerAngle { get; set; }
    public abstract float maxDriftAngle { get; set; }
    public abstract float accelTime { get; set; }
    public abstract float brakeTime { get; set; }
    public abstract float freewheelBrakeTime { get; set; }
    public abstract float maxForwardSpeedKmh { get; set; }
    public abstract float maxRearSpeedKmh { get; set; }
    #endregion

    #region State
    public abstract float desiredSpeedKmh { get; }
    public abstract float desiredSpeedMs { get; }
    public abstract float speedKmh { get; }
    public abstract float speedMs { get; }
    public abstract float accelerationMs2 { get; }
    public abstract float steerAngle { get; }
    public abstract float driftAngleReal { get; }
    public abstract float driftAngleBySteer { get; }
    public abstract Vector3 moveDirection { get; }
    public abstract Vector3 movePlaneNormal { get; }
    public abstract float moveCurveAngle { get; }
    public abstract Vector3 worldCenterOfMass { get; }
    public abstract int groundedWheels { get; }
    public abstract bool isInAir { get; }
    public abstract float timeInAir { get; }
    public abstract bool isStuck { get; }
    public abstract float stuckTime { get; }
    public abstract bool isDriveEnable { get; }
    public abstract bool isKinematicCar { get; }
    public abstract int wheelCount { get; }
    #endregion

    #region Orders
    public abstract Wheel_smodel GetWheel(int wheelIndex);

    /// <summary>
    /// Puts the car at the place with all its motion stopped, to start again from rest.
    /// </summary>
    public abstract void Spawn(Vector3 position, Quaternion rotation);

    /// <summary>
    /// Moves the car to the place, keeping its motion.
    /// </summary>
    public abstract void Teleport(Vector3 position, Quaternion rotation);

    /// <summary>
    /// Switches the drive on or off; when off, input and drive forces stop but physics runs.
    /// </summary>
    public abstract void SetDriveEnable(bool enable);

    /// <summary>
    /// Turns physics off so that other scripts move the car by its transform.
    /// </summary>
    public abstract void SetAsKinematic();

    public abstract void SetAsNonKinematic(bool resetVelocity);

    /// <summary>
    /// Turns physics back on with the car moving forward at the speed given.
    /// </summary>
    public abstract void SetAsNonKinematic(float startSpeed);
    #endregion
}
