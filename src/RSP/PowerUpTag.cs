namespace RSP
{
    /// <summary>
    /// A power-up; its value is the server's power-up code.
    /// </summary>
    public enum PowerUpTag
    {
        Turbo = 1,
        Shield = 2,
        ExplosiveEggs = 3,
        OilSplash = 4,
        Bubble = 5,
        Gum = 6,
        Coconuts = 7,
        Freeze = 8,
        MegaRocket = 9,
        Wave = 10,
        Fireball = 11,
        Spikes = 12,
        GoldenFly = 13,
        Twister = 14,
        Flash = 15,
        ThunderStorm = 16,
        Grenada = 17,
        PixelWave = 18,
        Totem = 19
    }
}
