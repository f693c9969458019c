using UnityEngine;

namespace RSP
{
    /// <summary>
    /// One character's art and prefabs, set in the characters data asset; id is the server's
    /// character code.
    /// </summary>
    [System.Serializable]
    public class Character_smodel
    {
        public int id;
        public CharacterTag characterTag;
        public string visibleName;
        public int characterCategory;
        /// <summary>
        /// Banned characters get no card in the garage.
        /// </summary>
        public bool isBanned;

        public Sprite face;
        public Sprite iconMini;
        public Sprite iconLarge;

        /// <summary>
        /// The character shown in the garage's selection.
        /// </summary>
        public GameObject selectablePrefab;

        /// <summary>
        /// The character's skin that the race builds on its car.
        /// </summary>
        public CarSkin_model gameplaySkinPrefab;
    }
}
