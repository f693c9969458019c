namespace RSP
{
    /// <summary>
    /// How a power-up acts: thrown ahead, over an area, as a defence, fixed on the track or as speed.
    /// </summary>
    public enum PowerUpType
    {
        None,
        Ahead,
        Area,
        Defensive,
        Fixed,
        Speedy
    }
}
