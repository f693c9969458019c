namespace RSP
{
    /// <summary>
    /// The screen the player is on; UI_persist keeps the current one.
    /// </summary>
    public enum ScreenName
    {
        Login,
        Register,
        Connect,
        Tutorial,
        Menus,
        PowerupSelected,
        Vs,
        Gameplay
    }
}
