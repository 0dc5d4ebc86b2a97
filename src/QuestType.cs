/// <summary>
/// What a quest counts; the names are the QuestList.Type strings.
/// </summary>
public enum QuestType {
	GetNewUnit = 0,
	GetNewCoin,
	GetCoin,
	GetChest,
	OpenChest,
	UpgradeUnit,
	KillMonster,
	ExtractCoin,
	ClearStage,
	ClearRegion,
	Assemble,
	Others
}
