/// <summary>
/// Coin rank; the names are the database's rank strings. Undefined = 0, so rank - 1 indexes the per-rank prefabs.
/// </summary>
public enum CoinRank {
	Undefined = 0,
	Bronze = 1,
	Silver = 2,
	Gold = 3,
	Legend = 4
}
