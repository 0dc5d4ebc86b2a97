/// <summary>
/// Quest progress, stored by name; Deactive is the lowest value and Lock the highest.
/// </summary>
public enum QuestState {
	Deactive = 0,
	Active,
	Completable,
	Complete,
	Lock
}
