/// <summary>
/// A car that a power moves kinematically at a changed speed (a jump, a wave). (Only the member
/// that the power behaviours call.)
/// </summary>
public interface IPowerKinematicSpeed
{
    void StartKinematicSpeed(float duration, float speedFactor, float height, bool repeat, bool ghost, PowerBhvCarEffect_ctrl carEffect = null);
}
