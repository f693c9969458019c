/// <summary>
/// A car that a hitting power can stun (spin or somersault).
/// </summary>
public interface IPowerStunnable
{
    void StartStun(RSP.StunType stunType, float stunTime, float turnsCount, float speedFactor, float maxHeight, bool ghost, PowerBhvCarEffect_ctrl carEffect = null);
}
