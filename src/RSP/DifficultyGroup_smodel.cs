namespace RSP
{
    /// <summary>
    /// A group of rivals in a category: how many rivals in a row take one opponent behaviour.
    /// </summary>
    [System.Serializable]
    public class DifficultyGroup_smodel
    {
        public int oppBehaviourIx;
        public int oppCount;
    }
}
