/// <summary>
/// A car that a shield power makes invulnerable for a while. (Only the members that the power
/// behaviours call.)
/// </summary>
public interface IPowerShield
{
    void StartShield(float duration);
    void StopShield();
}
