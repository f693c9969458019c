using System;
using UnityEngine;

/// <summary>
/// Base of the scripted moves that take a car out of its physics for a while (stuns, ice, jumps).
/// It tells listeners (the driver animation) when a move changes the car's speed.
/// </summary>
public abstract class CarSpecialMove_ctrl : MonoBehaviour
{
    #region Events
    /// <summary>
    /// Raised when a move changes the car's speed: the sign of the change (+1 faster, -1 slower)
    /// and how long the change lasts, in seconds.
    /// </summary>
    public Action<int, float> onSpeedChange;
    #endregion

    protected void RaiseSpeedChange(int speedChangeSign, float duration)
    {
        if (onSpeedChange != null)
            onSpeedChange(speedChangeSign, duration);
    }
}
