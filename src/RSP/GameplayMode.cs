namespace RSP
{
    /// <summary>
    /// The kind of race the session plays.
    /// </summary>
    public enum GameplayMode
    {
        MultiplayerDuel
    }
}
