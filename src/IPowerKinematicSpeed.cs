/// <summary>
/// A car that a power can carry along the road kinematically (bubble jump, teleport, super speed).
/// </summary>
public interface IPowerKinematicSpeed
{
    void StartKinematicSpeed(float duration, float speedFactor, float height, bool repeat, bool ghost, PowerBhvCarEffect_ctrl carEffect = null);
}
