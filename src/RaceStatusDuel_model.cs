/// <summary>
/// The standings of the older duel and time-trial race: the same ordering as the lane race (the
/// racers that crossed the finish in the order they crossed, then the rest by distance).
/// </summary>
public class RaceStatusDuel_model : RaceStatus_model
{
}
