namespace RSP
{
    /// <summary>
    /// What the app keeps on the device between sessions: the in-menu tutorials already shown and
    /// the number of sessions.
    /// </summary>
    [System.Serializable]
    public class AppData_smodel
    {
        public int isCurrentSessions;

        public bool isTutorial1Complete;
        public bool isChangePowerup;
        public bool isAcceptChangePowerup;

        public bool isTutorial3Complete;
        public bool isExistPowerupToUpgrade;
        public bool isShowPowerupCard;
        public bool isUpgradingPowerup;
        public bool isCeroUsesPowerup;

        public bool isTutorial4Complete;

        public bool isTutorial5Complete;
        public bool isEnvelopeAvalaible;
        public bool isEnvelopeOpened;
        public bool isEnvelopeTutorialOpened;

        public bool isTutorial6Complete;

        public bool isPendingPowerUpUses;
    }
}
