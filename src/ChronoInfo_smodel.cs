using System;

/// <summary>
/// One sample of a racer's chronometer: the time and distance from the start, and those of the
/// stretch since the sample before.
/// </summary>
[Serializable]
public class ChronoInfo_smodel
{
    #region Variables
    public float timeTotal;
    public float distanceTotal;
    public float timePartial;
    public float distancePartial;
    #endregion

    public ChronoInfo_smodel(float timeTotal, float distanceTotal, float timePartial, float distancePartial)
    {
        this.timeTotal = timeTotal;
        this.distanceTotal = distanceTotal;
        this.timePartial = timePartial;
        this.distancePartial = distancePartial;
    }
}
