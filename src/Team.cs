/// <summary>
/// Side a unit, coin or attack belongs to.
/// </summary>
public enum Team {
	None = 0,
	Undefined,
	Ally,
	Enemy,
	Neutral,
	Hostile
}
