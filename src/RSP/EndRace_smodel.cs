namespace RSP
{
    /// <summary>
    /// The rewards of the last race that the home screen shows on return: coins, category points
    /// and the envelope won (its index, and whether the slots were full).
    /// </summary>
    [System.Serializable]
    public class EndRace_smodel
    {
        public int coinsCollected;
        public int pointsEarned;
        public bool isEnvelopeWon;
        public int envelopeIndex;
        public bool envelopSlotFull;
    }
}
