/// <summary>
/// Element of units, magics, chests and regions; the names are the database's type strings. None = 0, and the raid elements count from 1 in the raid stage order.
/// </summary>
public enum ElementType {
	None = 0,
	Fire,
	Ice,
	Earth,
	Wind,
	Waste,
	Light,
	Undefined
}
