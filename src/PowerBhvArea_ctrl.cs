using UnityEngine;

/// <summary>
/// Area behaviour of a power: once set off it acts on the cars around it (a stun wave, an egg's
/// blast). Base of the sphere areas.
/// </summary>
public abstract class PowerBhvArea_ctrl : MonoBehaviour
{
    #region Properties
    public abstract bool isBhvRunning { get; }
    #endregion

    #region Functionality
    public abstract void Init(CarMaster3_ctrl carOwner);
    public abstract void Explode();
    #endregion
}
