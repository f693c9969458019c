using UnityEngine;
using RSP;

/// <summary>
/// Abstract class which defines the modular structure of power ups. This class will be inherited by classes of different kind of power ups which 
/// will access to the defined structure and it will take the responsibility to implement its own behaviours in each component of the structure.
/// </summary>
public abstract class PowerMaster_ctrl : MonoBehaviour
{
    // Properties
    public abstract PowerUpTag powerupTag { get; }
    /// <summary>
    /// The type selects which AI list a power is sorted into when the launcher is scanned.
    /// </summary>
    public abstract PowerUpType powerupType { get; }
    public abstract PowerSharedStats_smodel powerStats { get; set; }
    public abstract bool isAlive { get; }
    
    // Functionality
    public abstract void Init(CarMaster3_ctrl carOwner, RaceStatus_model raceStatus);
    public abstract void Launch();
    /// <summary>
    /// Create and destroy are virtual so instances can be placed at a pose and reused instead of
    /// instantiated again.
    /// </summary>
    public abstract void VirtualCreate(Vector3 position, Quaternion rotation);
    public abstract void VirtualDestroy();
}
