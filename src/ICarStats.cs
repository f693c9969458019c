/// <summary>
/// Marks a car physics controller that carries the car's driving stats (speeds, accel and brake
/// times) in its inspector fields.
/// </summary>
public interface ICarStats
{
}
