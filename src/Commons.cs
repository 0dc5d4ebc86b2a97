using System;

/// <summary>
/// Shared helpers: the parsers of the database's strings into the game's enums, element rules,
/// sprite and item names built from keys, and time texts.
/// </summary>
public static class Commons {
	/// <summary>
	/// Element damage bonus of an advantage, scaled by the attacker's element rate; a disadvantage
	/// takes off the same part without it.
	/// </summary>
	const float elementBonus = 0.5f;

	/// <summary>
	/// The restore code kept for pasting (there is no system clipboard here).
	/// </summary>
	public static string clipBoard { get; set; } = string.Empty;

	#region parsers
	/// <summary>
	/// The member whose name is exactly s, or unknown for any other string.
	/// </summary>
	static T ParseEnum<T>(string s, T unknown) where T : struct {
		if (Array.IndexOf(Enum.GetNames(typeof(T)), s) < 0)
			return unknown;
		return (T)Enum.Parse(typeof(T), s);
	}

	public static CoinKind GetCoinKind(string s) {
		return ParseEnum(s, CoinKind.None);
	}

	public static CoinRank GetCoinRank(string s) {
		return ParseEnum(s, CoinRank.Undefined);
	}

	public static ElementType GetElementType(string s) {
		return ParseEnum(s, ElementType.Undefined);
	}

	public static EnemyMode GetEnemyMode(string s) {
		return ParseEnum(s, EnemyMode.Normal);
	}

	public static UnitCondition GetConditionType(string s) {
		return ParseEnum(s, UnitCondition.None);
	}

	public static TimeInterval GetTimeInterval(string s) {
		return ParseEnum(s, TimeInterval.Unlimited);
	}

	/// <summary>
	/// The index-th entry of a separated list.
	/// </summary>
	public static string Parse(string s, int index, char separator) {
		return s.Split(separator)[index];
	}

	/// <summary>
	/// Every non-empty entry of a separated list ("" gives none).
	/// </summary>
	public static string[] ParseAll(string s, char separator) {
		return s.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
	}

	/// <summary>
	/// Whether value is one of the entries of a separated list, entries trimmed of spaces when trim.
	/// </summary>
	public static bool ParseContains(string s, string value, bool trim, char separator) {
		string[] entries = ParseAll(s, separator);
		for (int i = 0; i < entries.Length; i++) {
			if ((trim ? entries[i].Trim() : entries[i]) == value)
				return true;
		}
		return false;
	}
	#endregion

	#region elements
	/// <summary>
	/// Each raid element beats the next: Fire > Ice > Earth > Wind > Fire. Gives the element that
	/// beats type, or None for an element outside that circle.
	/// </summary>
	public static ElementType GetAdvantageElementType(ElementType type) {
		switch (type) {
		case ElementType.Fire:	return ElementType.Wind;
		case ElementType.Ice:	return ElementType.Fire;
		case ElementType.Earth:	return ElementType.Ice;
		case ElementType.Wind:	return ElementType.Earth;
		default:				return ElementType.None;
		}
	}

	public static long ComputeTypeDamage(long damage, ElementType dmgType, ElementType targetType, float atkElementRate) {
		if (dmgType != ElementType.None && GetAdvantageElementType(targetType) == dmgType)
			return (long)(damage * (1f + elementBonus * atkElementRate));
		if (targetType != ElementType.None && GetAdvantageElementType(dmgType) == targetType)
			return (long)(damage * (1f - elementBonus));
		return damage;
	}
	#endregion

	#region names
	/// <summary>
	/// Chest numbers of ChestInfo: "Chest" + element + index, index 0 the free chest and 1 to 4
	/// the Old, Solid, Showy and Shine chests of a region's element.
	/// </summary>
	public static string GetChestNoByIndex(int index, ElementType type = ElementType.None) {
		return "Chest" + type.ToString() + index;
	}

	public static string GetRandomSoulObjectId(CoinRank rank) {
		return rank.ToString() + "RandSoul";
	}

	public static string GetElementTypeSpriteName(ElementType type) {
		return "Type" + type.ToString();
	}

	public static string GetTypeCaseSpriteName(CoinRank rank, int evolutionLevel) {
		return rank.ToString() + "Case" + evolutionLevel;
	}

	public static string GetUserBorderName(int userClass) {
		return "UserBorder" + userClass;
	}

	public static string GetPvPBoardSpriteName(string boardNo) {
		return "PvP" + boardNo;
	}

	public static string GetDungeonSpriteName(string regionNo) {
		return "Dungeon" + regionNo;
	}
	#endregion

	#region texts
	/// <summary>
	/// Hours, minutes and seconds, e.g. 26:03:09.
	/// </summary>
	public static string GetDateViewString(TimeSpan t) {
		return string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
	}

	/// <summary>
	/// The two largest units of a long span, e.g. 3d 4h, 5h 12m, or 7m.
	/// </summary>
	public static string GetLongIntervalTimeString(TimeSpan t) {
		if (t.Days > 0)
			return t.Days + "d " + t.Hours + "h";
		if (t.Hours > 0)
			return t.Hours + "h " + t.Minutes + "m";
		return t.Minutes + "m";
	}

	public static string GetAttackSpeedText(float attackSpeed) {
		return attackSpeed.ToString("0.##");
	}

	public static string GetMoveSpeedText(float moveSpeed) {
		return moveSpeed.ToString("0.##");
	}

	public static string GetAttackRangeText(float attackRange) {
		return attackRange.ToString("0.##");
	}
	#endregion
}
