/// <summary>
/// A talk line shown in the regions listed in regionKey at a given talk state.
/// </summary>
public class TalkMessage {
	public string contents;
	public string regionKey; // comma-separated region numbers
	public int state;
}
