/// <summary>
/// Kind of item; the names are the item prefab names and the ItemList.Type strings.
/// </summary>
public enum ItemType {
	Undefined = 0,
	Unknown,
	Coin,
	CoinPart,
	Element,
	SoulStone,
	Gem,
	Ore,
	BoardPart,
	Chest,
	ChestSlot,
	DungeonKey,
	EvolutionStone,
	Exp,
	BattleCoin,
	Package,
	Others
}
