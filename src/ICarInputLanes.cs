using LorbeNix;

/// <summary>
/// A car physics controller driven by a wanted transform over the lane and an acceleration.
/// </summary>
public interface ICarInputLanes
{
    float accelAmount { get; set; }
    DVirtualTransform desiredTransform { get; set; }
}
