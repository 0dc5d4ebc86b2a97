/// <summary>
/// Steps of the launch flow shown by the intro screen.
/// </summary>
public enum IntroState {
	Start = 0,
	Login,
	Load,
	Update,
	Wait,
	Stop,
	Finish
}
