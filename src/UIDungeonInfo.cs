/*
 * Fills a dungeon card on each enable from its Region, the user's clear count and a seven-entry
 * weekly schedule; the schedule enables or blocks the card for today and lists its open days.
 */
using UnityEngine;

public class UIDungeonInfo : MonoBehaviour {
    public UILabel titleLabel;
    public UILabel countLabel;
    public UILabel summaryLabel;
    public GameObject disableLayer;
    public UILabel openWeekLabel;

    public bool[] weeklyOpen;

    public string dungeonNo;
    private Region dungeon;

    void OnEnable() {
        InitDungeon();
    }

    public virtual void InitDungeon() {
        if (string.IsNullOrEmpty(dungeon.regionNo)) {
            dungeon = GAMEManager.instance.GetRegion(dungeonNo);
        }
        if (!string.IsNullOrEmpty(dungeon.regionNo)) {
            int initCount = UpdateDungeonCount();
            if (titleLabel != null) titleLabel.text = dungeon.name;
            if (summaryLabel != null) summaryLabel.text = dungeon.desc;
            // Entries left are startStageOrder minus clears; for example, 3 minus 1 shows 2.
            if (countLabel != null) countLabel.text = (dungeon.startStageOrder - initCount).ToString();
        }
        if (weeklyOpen.Length > 0) {
            string openDays = string.Empty;
            for (int i = 0; i < 7; i++) {
                if (weeklyOpen.Length <= i) break;
                // Index 0 is Monday and index 6 is Sunday, because (i + 1) % 7 wraps 7 to 0.
                System.DayOfWeek day = (System.DayOfWeek)((i + 1) % 7);
                if (System.DateTime.Now.DayOfWeek == day) {
                    disableLayer.SetActive(!weeklyOpen[i]);
                    GetComponent<UIButton>().isEnabled = weeklyOpen[i];
                }
                if (weeklyOpen[i]) {
                    if (!string.IsNullOrEmpty(openDays)) openDays += ",";
                    openDays += LocalizationManager.instance.GetText(day.ToString());
                }
            }
            // If no day is open, the label keeps its previous text.
            if (!string.IsNullOrEmpty(openDays)) {
                openDays += " " + LocalizationManager.instance.GetText("EnableDungeon");
                openWeekLabel.text = openDays;
            }
        }
    }

    /// <summary>
    /// When InitDungeonCount reports a reset, the region's gem restart count goes back to 0. The
    /// method returns the user's clear count for this dungeon.
    /// </summary>
    public int UpdateDungeonCount() {
        if (User.instance.InitDungeonCount(dungeonNo)) {
            if (string.IsNullOrEmpty(dungeon.regionNo)) {
                dungeon = GAMEManager.instance.GetRegion(dungeonNo);
            }
            dungeon.initCount = 0;
        }
        return User.instance.regionClearStageOrder[dungeonNo];
    }
}
