using UnityEngine;

/// <summary>
/// A human input of a lane-race car: it collects the player's lane changes between the car's
/// input updates, and hands them to the driver through <see cref="HuInputUpdate"/>.
/// </summary>
public abstract class CarInputHu_ctrl : MonoBehaviour
{
    #region Variables
    private int m_pendingLaneChange;
    #endregion

    /// <summary>
    /// The driver's hook (<see cref="CarDriverLanes_ctrl.OnHuInputUpdate"/>): the lane change asked
    /// since the last call (-1 left, +1 right, 0 none); it is consumed.
    /// </summary>
    public int HuInputUpdate()
    {
        int laneChange = m_pendingLaneChange;
        m_pendingLaneChange = 0;
        return laneChange;
    }

    /// <summary>
    /// Keeps the player's last request until the driver reads it.
    /// </summary>
    protected void AskLaneChange(int direction)
    {
        m_pendingLaneChange = direction < 0 ? -1 : (direction > 0 ? 1 : 0);
    }
}
