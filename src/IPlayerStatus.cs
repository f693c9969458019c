using RSP;

/// <summary>
/// A racer's state as the powers, the animation and the race read it.
/// </summary>
public interface IPlayerStatus
{
    bool isInvulnerable { get; }
    bool isUnderSpecialMove { get; }
    UserGameplayInfo_smodel userGameInfo { get; }
}
