/// <summary>
/// A car that a slip power (oil, gum) makes slide sideways. (Only the member that the power
/// behaviours call.)
/// </summary>
public interface IPowerSideSlip
{
    void StartSideSlip(float speedFactor, float duration, PowerBhvCarEffect_ctrl carEffect = null);
}
