namespace RSP
{
    /// <summary>
    /// An envelope kind, by the server's envelope code (the game names no kind in code: values are cast from and to the codes).
    /// </summary>
    public enum EnvelopeTag
    {
    }
}
