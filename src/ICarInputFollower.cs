using System;
using UnityEngine;

/// <summary>
/// A car physics controller driven by following a point: each input update the caller sets the
/// target position, the speed and the drift.
/// </summary>
public interface ICarInputFollower
{
    Vector3 targetPos { get; set; }
    float inputSpeedKmh { get; set; }
    /// <summary>
    /// From -1 to 1: sideways drift, signed by the side.
    /// </summary>
    float driftAmount { get; set; }

    /// <summary>
    /// The method that the controller calls once per fixed step, before moving, to read new input.
    /// </summary>
    void SetMoveInputUpdate(Action inputUpdateMethod);
}
