using System;
using UnityEngine;

/// <summary>
/// The root component of a racing car: the one that the race, the powers and the cameras find on
/// a car. It tells where the car is over the road and what vehicle it is; a subclass puts the
/// car's parts together.
/// </summary>
public abstract class CarMaster3_ctrl : MonoBehaviour
{
    #region Properties
    /// <summary>
    /// The car's place over the road path.
    /// </summary>
    public abstract PositionOverPath_model carPos { get; }

    /// <summary>
    /// The concrete car type.
    /// </summary>
    public abstract Type vehicleType { get; }

    /// <summary>
    /// The racer's name, shown in logs and given to the car's object.
    /// </summary>
    public abstract string vehicleName { get; set; }
    #endregion
}
