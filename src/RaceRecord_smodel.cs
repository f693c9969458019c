using System;
using System.Collections.Generic;

/// <summary>
/// A racer's record of a race: its chronometer samples along the road and its average speed
/// (m/s); the duel's AI rival races against it.
/// </summary>
[Serializable]
public class RaceRecord_smodel
{
    #region Variables
    public List<ChronoInfo_smodel> records = new List<ChronoInfo_smodel>();
    public float speedAverage;
    #endregion
}
