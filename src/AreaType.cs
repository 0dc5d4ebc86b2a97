/// <summary>
/// The shape of the cells an attack or effect covers around its centre on the battle map.
/// </summary>
public enum AreaType {
	None = 0,
	One,
	OneTarget,
	Line,
	Square
}
