/*
 * Sets up one weekly dungeon stage row. InitStage picks one of four states: level-locked, free
 * start, gem start or exhausted. StartDungeon either spends a free entry or, after a confirmation
 * popup, spends pink gems.
 */
using UnityEngine;

public class UIDungeonStage : MonoBehaviour {
    public UILabel levelLabel;
    public UILabel nameLabel;
    public UIButton startBtn;
    public GameObject disableLayer;
    public UILabel limitLabel;
    public UILabel countLabel;
    public UILabel costLabel;
    private Stage stage;

    private Region dungeon {
        get { return stage.region; }
    }

    /// <summary>
    /// The price doubles with each gem restart: with initCost 10, restart counts 0, 1 and 2 cost
    /// 10, 20 and 40.
    /// </summary>
    int gemInitCost {
        get {
            if (stage.region.initCount == 1) {
                return stage.initCost * 2;
            } else if (stage.region.initCount == 2) {
                return stage.initCost * 4;
            }
            return stage.initCost;
        }
    }

    /// <summary>
    /// Region1105 allows no gem restarts; every other region allows 3.
    /// </summary>
    int maxInitCount {
        get {
            if (stage.region.regionNo == "Region1105") return 0;
            return 3;
        }
    }

    /// <summary>
    /// Free entries left, set by InitStage; StartDungeon reads it, so InitStage must run first.
    /// </summary>
    private int leftCount;
    public void InitStage(int level, Stage currStage) {
        stage = currStage;
        levelLabel.text = level.ToString() + LocalizationManager.instance.GetText("StageLevel");
        nameLabel.text = stage.region.name + " " + stage.stageName;
        
        if (stage.enableMinLevel > User.instance.level) {
            startBtn.isEnabled = false;
            disableLayer.SetActive(true);
            limitLabel.text = "Lv." + stage.enableMinLevel + " " + LocalizationManager.instance.GetText("StageOpen");
        } else {
            startBtn.isEnabled = true;
            disableLayer.SetActive(false);
            // For example, startStageOrder 3 with 1 clear gives 2 and shows (2/3).
            leftCount = dungeon.startStageOrder - User.instance.regionClearStageOrder[dungeon.regionNo];
            if (leftCount > 0) {
                countLabel.color = Color.white;
                countLabel.text = "(" + leftCount + "/" + dungeon.startStageOrder + ")";
                costLabel.gameObject.SetActive(false);
            } else {
                if (stage.region.initCount >= maxInitCount) {
                    // no more start by gems
                    startBtn.isEnabled = false;
                    countLabel.color = Color.red;
                    countLabel.text = "(" + leftCount + "/" + dungeon.startStageOrder + ")";
                    costLabel.gameObject.SetActive(false);
                } else {
                    // Clamped to 0 so that StartDungeon takes the gem path even when clears exceed
                    // startStageOrder.
                    leftCount = 0;
                    countLabel.text = string.Empty;
                    // start by buying gems
                    costLabel.gameObject.SetActive(true);
                    costLabel.text = gemInitCost.ToString();
                }
            }
        }
    }

    public void StartDungeon() {
        if (leftCount > 0) {
            // Counts the entry as used before starting, which lowers leftCount the next time
            // InitStage runs.
            User.instance.SetClearStage(dungeon.regionNo, User.instance.regionClearStageOrder[dungeon.regionNo] + 1);
            MainUIManager.realInstance.OnStartWeekly(stage);
        } else {
            // The balance is checked before the popup and checked again on confirm in
            // StartDungeonByGem.
            if (Money.pinkGem.value >= gemInitCost) {
                UIManager.instance.OpenOKPopup(LocalizationManager.instance.GetText("UsePinkGem"), new EventDelegate.Callback(StartDungeonByGem));
            } else {
                UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("PinkGemShortage"));
            }
        }
    }

    public void StartDungeonByGem() {
        // Raising initCount after a successful charge doubles the next price through gemInitCost.
        if (Money.pinkGem.value >= gemInitCost && Money.pinkGem.Use("WeeklyInit", gemInitCost) >= 0) { 
            stage.region.initCount++;
            MainUIManager.realInstance.OnStartWeekly(stage);
        }
    }
}
