/// <summary>
/// One line of a scene talk: who speaks and what.
/// </summary>
public class Speech {
	public string sceneNo;
	public int sceneOrder;
	public string characterName;
	public string content;
	public string characterType; // "C" shows a unit object as the speaker, anything else a sprite
	public string characterObjectId;
}
