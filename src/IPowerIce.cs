using UnityEngine;

/// <summary>
/// A car that a freeze power can shut in an ice cube.
/// </summary>
public interface IPowerIce
{
    void StartIceCube(float duration, Vector3 forceDir, bool ghost, PowerBhvCarEffect_ctrl carEffect = null);
    void StopIceCube();
}
