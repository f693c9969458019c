namespace RSP
{
    /// <summary>
    /// A power-up rarity; its value is the server's rarity code.
    /// </summary>
    public enum PowerUpRarity
    {
        Common = 1,
        Rare = 2,
        Epic = 3,
        Legendary = 4
    }
}
