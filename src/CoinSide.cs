/// <summary>
/// One face of a coin: a unit or a magic.
/// </summary>
public interface CoinSide {
	string no { get; }
	int level { get; set; }
	ElementType type { get; }
}
