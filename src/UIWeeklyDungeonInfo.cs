/// <summary>
/// Replaces the base setup with a localized weekly dungeon title, a description and an open message
/// keyed by today's weekday.
/// </summary>
public class UIWeeklyDungeonInfo : UIDungeonInfo {
    public override void InitDungeon() {
        titleLabel.text = LocalizationManager.instance.GetText("WeeklyDungeon");
        summaryLabel.text = LocalizationManager.instance.GetText("WeeklyDungeonDesc");
        countLabel.text = LocalizationManager.instance.GetText(System.DateTime.Now.DayOfWeek.ToString() + "OpenMsg");
    }
}
