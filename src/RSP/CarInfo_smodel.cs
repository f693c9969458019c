namespace RSP
{
    /// <summary>
    /// A car (character) as the session sees it: the game's definition, the user's copy when the
    /// user owns it, and its tag.
    /// </summary>
    [System.Serializable]
    public class CarInfo_smodel
    {
        public CharacterTag characterTag;
        public Api4.GameCharacter_smodel gameCarInfo;
        /// <summary>
        /// Null when the user does not own this car.
        /// </summary>
        public Api4.UserCharacter_smodel userCarInfo;
    }
}
