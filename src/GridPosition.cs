/// <summary>
/// Where the player starts on a tutorial stage's grid: first, middle or last slot.
/// </summary>
public enum GridPosition
{
    First,
    Middle,
    Last
}
