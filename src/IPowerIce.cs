using UnityEngine;

/// <summary>
/// A car that a freeze power locks in an ice cube. (Only the members that the power behaviours
/// call.)
/// </summary>
public interface IPowerIce
{
    void StartIceCube(float duration, Vector3 forceDir, bool ghost, PowerBhvCarEffect_ctrl carEffect = null);
    void StopIceCube();
}
