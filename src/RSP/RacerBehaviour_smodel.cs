namespace RSP
{
    /// <summary>
    /// An opponent behaviour: how the rival uses its power-ups.
    /// </summary>
    [System.Serializable]
    public class RacerBehaviour_smodel
    {
        public PowerUpsAI_scrObj powerIABehaviour;
    }
}
