using RSP;

/// <summary>
/// A car that a hit power can stun (spin, somersault). (Only the member that the power
/// behaviours call.)
/// </summary>
public interface IPowerStunnable
{
    void StartStun(StunType stunType, float stunTime, float turnsCount, float speedFactor, float maxHeight, bool ghost, PowerBhvCarEffect_ctrl carEffect = null);
}
