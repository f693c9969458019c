/// <summary>
/// How a wheel turns with the steering: not at all, with it, against it (rear wheels), or by the
/// drift angle.
/// </summary>
public enum SteeringMode
{
    None = 0,
    /// <summary>
    /// The older controllers' name for <see cref="None"/>.
    /// </summary>
    NoSteer = None,
    Steer,
    InverseSteer,
    DriftSteer
}
