/// <summary>
/// A car that an oil or gum power can make slip sideways with its speed scaled.
/// </summary>
public interface IPowerSideSlip
{
    void StartSideSlip(float speedFactor, float duration, PowerBhvCarEffect_ctrl carEffect = null);
}
