using System.Collections.Generic;

namespace RSP
{
    /// <summary>
    /// The category bar's state before a race: the user's category, its points and races, the
    /// thresholds to ascend or decline and the points that each finishing position gives.
    /// </summary>
    [System.Serializable]
    public class CategoryInfoBar_smodel
    {
        public int userCategory;
        public int points;
        public int CurrRace;
        public int maximumRaces;
        public int pointsForAscent;
        public int pointsForDecline;
        public int topPoints;
        /// <summary>
        /// Points by finishing position, first place first.
        /// </summary>
        public List<int> pointsPerPosition = new List<int>();
    }
}
