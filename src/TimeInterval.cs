/// <summary>
/// Refresh interval of quests and shop rows; Unlimited = 0 means no interval.
/// </summary>
public enum TimeInterval {
	Unlimited = 0,
	TwoHour,
	FourHour,
	HalfDay,
	Day,
	Week,
	Month
}
