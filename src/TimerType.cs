/// <summary>
/// Whether a timer counts up or down, on game time or real time.
/// </summary>
public enum TimerType {
	GameTimeIncrease = 0,
	GameTimeDecrease,
	RealTimeIncrease,
	RealTimeDecrease
}
