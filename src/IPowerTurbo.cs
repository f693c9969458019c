/// <summary>
/// A car that a turbo power can speed up for a while.
/// </summary>
public interface IPowerTurbo
{
    void StartTurbo(float speedFactor, float duration);
}
