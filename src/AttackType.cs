/// <summary>
/// How a unit's attack reaches its target.
/// </summary>
public enum AttackType {
	Instant = 0,
	Projectile,
	Location,
	LocationProjectile
}
