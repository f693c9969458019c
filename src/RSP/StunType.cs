namespace RSP
{
    /// <summary>
    /// How a stunned car moves: spinning, somersaulting, or the winner's celebration.
    /// </summary>
    public enum StunType
    {
        Spinning,
        Somersault,
        Triunfo
    }
}
