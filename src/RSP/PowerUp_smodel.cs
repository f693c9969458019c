using UnityEngine;

namespace RSP
{
    /// <summary>
    /// One power-up's art, sound and race prefab, set in the power-ups data asset; id is the
    /// server's power-up code.
    /// </summary>
    [System.Serializable]
    public class PowerUp_smodel
    {
        public int id;
        public PowerUpTag powerUpTag;
        public string visibleName;
        public PowerUpRarity powerupRarity;

        public Sprite iconMini;
        public Sprite iconLarge;
        public Sprite borderType;
        public Color bgPowerupColor = Color.white;

        public BWGameUtilities.Audio_smodel audioSetPowerup = new BWGameUtilities.Audio_smodel();

        /// <summary>
        /// The power's controller (a PowerMaster_ctrl) that a car spawns for each power it carries.
        /// </summary>
        public GameObject gameplayPrefab;
    }
}
