/// <summary>
/// A full-screen cut scene (endings, the tutorial's intro), opened and closed like any other UI.
/// </summary>
public class UIScene : UIBase {
}
