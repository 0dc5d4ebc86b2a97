/// <summary>
/// Where an item comes from, which decides how it is shown and applied.
/// </summary>
public enum ItemMode {
	None = 0,
	Default,
	Shop,
	Mail,
	Event
}
