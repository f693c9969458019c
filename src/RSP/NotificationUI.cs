namespace RSP
{
    /// <summary>
    /// The home menu that shows a new-item notice.
    /// </summary>
    public enum NotificationUI
    {
        Garage,
        Powerups,
        Envelope
    }
}
