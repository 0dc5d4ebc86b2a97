/// <summary>
/// State of the running stage.
/// </summary>
public enum StageState {
	Ready = 0,
	Play,
	Pause,
	Change,
	Success,
	Failure,
	Draw,
	GiveUp
}
