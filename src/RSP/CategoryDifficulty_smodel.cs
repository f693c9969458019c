using System.Collections.Generic;

namespace RSP
{
    /// <summary>
    /// One category's rivals: the behaviour groups the rivals are drawn from, in order.
    /// </summary>
    [System.Serializable]
    public class CategoryDifficulty_smodel
    {
        public List<DifficultyGroup_smodel> oppsBehavDistribution = new List<DifficultyGroup_smodel>();
    }
}
