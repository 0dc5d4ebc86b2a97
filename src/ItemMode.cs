/// <summary>
/// Where an item comes from, which decides how it is shown and applied.
/// </summary>
public enum ItemMode {
	Default = 0,
	Shop,
	Mail,
	Event
}
