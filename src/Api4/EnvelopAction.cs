namespace Api4
{
    /// <summary>
    /// What an envelope request asks the server: open it now, or start its unlock timer.
    /// </summary>
    public enum EnvelopAction
    {
        Open,
        UnlockAndStartTime
    }
}
