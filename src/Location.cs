using UnityEngine;

/// <summary>
/// A cell of the battle map (x = column 0..59, y = lane 0..2) and the conversions between cells
/// and map positions. A cell is scaleMap wide and high, and cell (30, 3) sits at the map's origin.
/// </summary>
public struct Location {
	public int x;
	public int y;

	static readonly Vector2 cellSize = new Vector2(50f, 40f);
	static readonly Location origin = new Location(30, 3);

	public static Vector2 scaleMap {
		get { return cellSize; }
	}

	public static Location zero {
		get { return new Location(0, 0); }
	}

	public Location(int x, int y) {
		this.x = x;
		this.y = y;
	}

	public Location(Vector2 v) {
		x = Mathf.RoundToInt(v.x);
		y = Mathf.RoundToInt(v.y);
	}

	public static explicit operator Location(Vector2 v) {
		return new Location(v);
	}

	public static implicit operator Vector2(Location l) {
		return new Vector2(l.x, l.y);
	}

	public static Location operator +(Location a, Location b) {
		return new Location(a.x + b.x, a.y + b.y);
	}

	public static Location operator -(Location a, Location b) {
		return new Location(a.x - b.x, a.y - b.y);
	}

	public static bool operator ==(Location a, Location b) {
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(Location a, Location b) {
		return !(a == b);
	}

	public override bool Equals(object obj) {
		return obj is Location && this == (Location)obj;
	}

	public override int GetHashCode() {
		return x * 397 ^ y;
	}

	public Vector3 ConvertToPosition() {
		return ConvertToPosition(this);
	}

	public static Vector3 ConvertToPosition(Location loc) {
		return ConvertToPositionScale(loc - origin);
	}

	/// <summary>
	/// A position within the cell, at random.
	/// </summary>
	public static Vector3 ConvertToRandomPosition(Location loc) {
		Vector3 pos = ConvertToPosition(loc);
		pos.x += Random.Range(-0.5f, 0.5f) * cellSize.x;
		pos.y += Random.Range(-0.5f, 0.5f) * cellSize.y;
		return pos;
	}

	/// <summary>
	/// The cell of a map position: the nearest cell when round, else the cell below and left of it.
	/// </summary>
	public static Location ConvertToLocation(Vector3 pos, bool round = false) {
		float cx = pos.x / cellSize.x + origin.x;
		float cy = pos.y / cellSize.y + origin.y;
		if (round)
			return new Location(Mathf.RoundToInt(cx), Mathf.RoundToInt(cy));
		return new Location(Mathf.FloorToInt(cx), Mathf.FloorToInt(cy));
	}

	/// <summary>
	/// A distance in cells as a distance on the map.
	/// </summary>
	public static Vector3 ConvertToPositionScale(Location loc) {
		return new Vector3(loc.x * cellSize.x, loc.y * cellSize.y, 0f);
	}

	public static Vector3 ConvertToPositionScale(Vector3 loc) {
		return new Vector3(loc.x * cellSize.x, loc.y * cellSize.y, loc.z);
	}

	public static float ConvertToPositionScaleX(float x) {
		return x * cellSize.x;
	}

	public static float ConvertToPositionScaleY(float y) {
		return y * cellSize.y;
	}

	/// <summary>
	/// Offsets are written facing right; facing left mirrors them.
	/// </summary>
	public static Location ApplyDirection(Location loc, Vector2 direction) {
		if (direction.x < 0f)
			loc.x = -loc.x;
		return loc;
	}

	public static Location ApplyDirection(Vector2 loc, Vector2 direction) {
		return ApplyDirection(new Location(loc), direction);
	}

	/// <summary>
	/// The cells an area covers, in cell units, each cell being the unit square around its
	/// centre: One is the centre cell, Line the lane from x - size.x to x + size.x, Square and
	/// OneTarget x ± size.x and y ± size.y; None covers nothing.
	/// </summary>
	public static Rect GetRectByArea(Location center, AreaType areaType, Vector2 areaSize) {
		Vector2 half;
		switch (areaType) {
		case AreaType.One:
			half = Vector2.zero;
			break;
		case AreaType.Line:
			half = new Vector2(areaSize.x, 0f);
			break;
		case AreaType.OneTarget:
		case AreaType.Square:
			half = areaSize;
			break;
		default:
			return new Rect(center.x, center.y, 0f, 0f);
		}
		return new Rect(center.x - half.x - 0.5f, center.y - half.y - 0.5f, half.x * 2f + 1f, half.y * 2f + 1f);
	}

	public static Location[] GetLocationsByArea(Location center, AreaType areaType, Vector2 areaSize) {
		if (areaType == AreaType.None)
			return new Location[0];
		Rect rect = GetRectByArea(center, areaType, areaSize);
		int xMin = Mathf.CeilToInt(rect.xMin), xMax = Mathf.FloorToInt(rect.xMax);
		int yMin = Mathf.CeilToInt(rect.yMin), yMax = Mathf.FloorToInt(rect.yMax);
		Location[] locs = new Location[(xMax - xMin + 1) * (yMax - yMin + 1)];
		int i = 0;
		for (int ly = yMin; ly <= yMax; ly++)
			for (int lx = xMin; lx <= xMax; lx++)
				locs[i++] = new Location(lx, ly);
		return locs;
	}
}
