using UnityEngine;

namespace RSP
{
    /// <summary>
    /// The card border and background colour of one power-up rarity, set in the power-ups data
    /// asset.
    /// </summary>
    [System.Serializable]
    public class PowerUpRarity_smodel
    {
        public PowerUpRarity powerupRarity;
        public Sprite borderRarity;
        public Color bgPowerupColor = Color.white;
    }
}
