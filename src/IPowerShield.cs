/// <summary>
/// A car that a shield power can make invulnerable for a while.
/// </summary>
public interface IPowerShield
{
    void StartShield(float duration);
    void StopShield();
}
