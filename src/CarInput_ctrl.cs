using UnityEngine;

/// <summary>
/// A source of driving input for a <see cref="CarMove_ctrl"/> car: a player's controls or an AI.
/// </summary>
public abstract class CarInput_ctrl : MonoBehaviour
{
    public enum InputType
    {
        AI,
        Player
    }

    #region Properties
    public abstract InputType inputType { get; }

    /// <summary>
    /// From 0 to 1: how much the input accelerates by itself when no one presses the pedal.
    /// </summary>
    public abstract float autoAccelPerformance { get; set; }
    #endregion

    /// <summary>
    /// Hooks the input to the car's input update, or unhooks it.
    /// </summary>
    public abstract void SetEnableInput(bool enable);
}
