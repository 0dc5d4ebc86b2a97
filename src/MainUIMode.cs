/// <summary>
/// Whether the main screens show normally or are replacing a coin in the deck.
/// </summary>
public enum MainUIMode {
	Normal = 0,
	Replace
}
