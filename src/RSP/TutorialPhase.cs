namespace RSP
{
    /// <summary>
    /// The part of a tutorial stage a message belongs to.
    /// </summary>
    public enum TutorialPhase
    {
        Start,
        Middle,
        End
    }
}
