/// <summary>
/// What a coin's sides hold; the names are the CoinList.Kind strings.
/// </summary>
public enum CoinKind {
	None = 0,
	Unit,
	Magic
}
