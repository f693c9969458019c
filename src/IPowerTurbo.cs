/// <summary>
/// A car that a turbo power speeds up. (Only the member that the power behaviours call; the
/// power-up work may add more.)
/// </summary>
public interface IPowerTurbo
{
    void StartTurbo(float speedFactor, float duration);
}
