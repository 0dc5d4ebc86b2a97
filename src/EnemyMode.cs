/// <summary>
/// How a stage's enemies come; the names are the StageList.EnemyMode strings.
/// </summary>
public enum EnemyMode {
	Normal = 0,
	Raid,
	VirtualBoard,
	Neutral,
	Random
}
