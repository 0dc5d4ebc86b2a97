/// <summary>
/// Main menu tabs; the value indexes the tab buttons and views, PvP has no tab.
/// </summary>
public enum MainMenu {
	Unit = 0,
	Board = 1,
	Default = 2,
	Forge = 3,
	Inven = 4,
	Shop = 5,
	PvP = 6
}
