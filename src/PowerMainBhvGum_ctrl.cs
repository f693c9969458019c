/// <summary>
/// Pooled gum projectile: it runs along the road after the cars ahead, and the first rival it
/// reaches is stuck with the car effect and the hit effect; then it goes back to the pool.
/// </summary>
public class PowerMainBhvGum_ctrl : PowerMainBhvRoadProjectile_ctrl
{
}
