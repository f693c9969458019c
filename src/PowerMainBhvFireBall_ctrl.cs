/// <summary>
/// Pooled fireball projectile: it runs along the road after the cars ahead, and the first rival it
/// reaches gets the car effect and the hit effect; then it goes back to the pool.
/// </summary>
public class PowerMainBhvFireBall_ctrl : PowerMainBhvRoadProjectile_ctrl
{
}
