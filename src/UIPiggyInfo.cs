/*
 * Drives the piggy dungeon panel for Region1001, which has two difficulty levels, each mapped to
 * one stage. The chosen level is saved in PlayerPrefs, and every change calls SetDifficulty, which
 * recomputes key needs, button states, monsters and rewards. Players enter free while clears are
 * below startStageOrder, by spending keys, or by paying pink gems, whose price doubles with each
 * restart up to three. InitDungeon must fill piggyStages and keyItems before difficulty is first
 * read, because SetDifficulty indexes both.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPiggyInfo : UIBase {
    public GameObject prevBtn;
    public GameObject nextBtn;
    public UILabel stageName;
    public UIMonsterList monsterListView;
    public GameObject[] rewardViews;
    public const string piggyRegionNo = "Region1001";
    private Region piggy; 
    private Stage[] piggyStages;

    public UIItemView[] itemViews;
    public UILabel[] itemNames;
    public UILabel keyCountLabel;
    public GameObject startBtn;
    public UILabel startMsg;
    public GameObject keyStartBtn;
    public UILabel keyCost;
    public GameObject gemStartBtn;
    public UILabel gemCost;
    public GameObject disableLayer;
    public UILabel limitLabel;

    private List<Item> keyItems;
    private int keyCount;
    const int maxInitCount = 3;
    /// <summary>
    /// 0 means the value has not yet been loaded from PlayerPrefs.
    /// </summary>
    private int _difficulty;
    int needItemCount = 1;

    /// <summary>
    /// Difficulty 1 uses piggyStages[0] and difficulty 2 uses piggyStages[1].
    /// </summary>
    private Stage currStage {
        get {
            return piggyStages[difficulty - 1];
        }
    }

    /// <summary>
    /// Same doubling as the dungeon stages: with initCost 10, restart counts 0, 1 and 2 cost 10, 20
    /// and 40.
    /// </summary>
    int gemInitCost {
        get {
            if (piggy.initCount == 1) {
                return currStage.initCost * 2;
            } else if (piggy.initCount == 2) {
                return currStage.initCost * 4;
            }
            return currStage.initCost;
        }
    }

    /// <summary>
    /// The first read loads the saved value (default 1), caps it at 2, saves the default if no key
    /// exists, and applies it. The setter saves the value and applies it.
    /// </summary>
    public int difficulty {
        get {
            if (_difficulty == 0) {
                _difficulty = PlayerPrefs.GetInt("PiggyDifficulty", 1);
                if (_difficulty > 2) _difficulty = 2;
                if (!PlayerPrefs.HasKey("PiggyDifficulty")) {
                    PlayerPrefs.SetInt("PiggyDifficulty", _difficulty);
                }
                SetDifficulty(_difficulty);
            }
            return _difficulty;
        }
        set {
            _difficulty = value;
            PlayerPrefs.SetInt("PiggyDifficulty", value);
            SetDifficulty(_difficulty);
        }
    }

    protected override void OnOpen() {
        base.OnOpen();
        InitDungeon();
    }

    public void InitDungeon() {
        piggy = GAMEManager.instance.GetRegion(piggyRegionNo);
        UpdateDungeonCount();

        List<string> stages = DataManager.instance.GetStagesByRegion(piggyRegionNo);
        piggyStages = new Stage[stages.Count];
        for (int i = 0; i < stages.Count; i++) {
            piggyStages[i] = DataManager.instance.GetStage(stages[i]);
        }
        keyItems = DataManager.instance.GetItemsByType(ItemType.DungeonKey);

        // On the very first read the getter has already applied the level, so SetDifficulty runs
        // twice here.
        SetDifficulty(difficulty);
    }

    /// <summary>
    /// Steps only from 1 to 2; any other value is left as it is.
    /// </summary>
    public void GoNext() {
        if (difficulty == 1) {
            difficulty = 2;
        }
    }

    public void GoPrev() {
        if (difficulty == 2) {
            difficulty = 1;
        }
    }

    public void StartPiggy() {
        Stage stage = currStage;
        // Free start is allowed only while clears are below startStageOrder; one more clear is
        // recorded before starting.
        if (stage.region.startStageOrder > User.instance.regionClearStageOrder[piggyRegionNo]) {
            User.instance.SetClearStage(piggyRegionNo, User.instance.regionClearStageOrder[piggyRegionNo] + 1);
            MainUIManager.realInstance.OnStartPiggy(currStage);
        }
    }

    public void ConfirmPiggyByKey() {
        if (keyCount >= 1) {
            UIManager.instance.OpenOKPopup(LocalizationManager.instance.GetText("UseKey"), new EventDelegate.Callback(StartPiggyByKey));
        } else {
            UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("KeyShortage"));
        }
    }

    /// <summary>
    /// Uses up needItemCount of every key item type: 1 on difficulty 1 and 3 on difficulty 2.
    /// </summary>
    public void StartPiggyByKey() {
        for (int i = 0; i < keyItems.Count; i++) {
            ItemManager.instance.UseItem(keyItems[i].itemType, keyItems[i].typeKey, needItemCount);
        }

        MainUIManager.realInstance.OnStartPiggy(currStage);
    }

    public void ConfirmPiggyByGem() {
        if (Money.pinkGem.value >= gemInitCost) {
            UIManager.instance.OpenOKPopup(LocalizationManager.instance.GetText("UsePinkGem"), new EventDelegate.Callback(StartPiggyByGem));
        } else {
            UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("PinkGemShortage"));
        }
    }

    /// <summary>
    /// Charges gemInitCost; on success the restart count rises, which doubles the next price.
    /// </summary>
    public void StartPiggyByGem() {
        if (Money.pinkGem.Use("PiggyInit", gemInitCost) >= 0) {
            piggy.initCount++;
            MainUIManager.realInstance.OnStartPiggy(currStage);
        }
    }

    /// <summary>
    /// Assumes itemViews and itemNames have at least as many entries as keyItems.
    /// </summary>
    void SetDifficulty(int dfct) {
        if (dfct == 1) {
            needItemCount = 1;
            prevBtn.SetActive(false);
            nextBtn.SetActive(true);
            stageName.text = piggyStages[0].stageName;
        } else if (dfct == 2) {
            needItemCount = 3;
            prevBtn.SetActive(true);
            nextBtn.SetActive(false);
            stageName.text = piggyStages[1].stageName;
        }
        // keyCount ends as the fewest runs any key type can pay for. It starts at the first item's
        // count and is lowered to each count / needItemCount; for example, needing 3 with counts 7
        // and 5 gives 2 and 1, so the result is 1.
        keyCount = keyItems[0].currCount;
        for (int i = 0; i < keyItems.Count; i++) { 
            itemViews[i].item = keyItems[i];
            if (keyItems[i].currCount < 1) {
                itemViews[i].isUsable = false;
            } else {
                itemViews[i].isUsable = true;
            }
            itemNames[i].text = keyItems[i].name + " x" + needItemCount.ToString();
            int itemDiff = keyItems[i].currCount / needItemCount;
            if (keyCount > itemDiff) {
                keyCount = itemDiff;
            }
        }
        keyCountLabel.text = keyCount.ToString();

        // Three states. Below the level limit, every start button is hidden. While free entries
        // remain, only the free button shows. Otherwise the key and gem buttons show, and the gem
        // button is disabled once initCount reaches 3.
        if (currStage.enableMinLevel > User.instance.level) {
            disableLayer.SetActive(true);
            limitLabel.text = "Lv." + currStage.enableMinLevel + " " + LocalizationManager.instance.GetText("StageOpen");
            startBtn.SetActive(false);
            keyStartBtn.SetActive(false);
            gemStartBtn.SetActive(false);
        } else if (currStage.region.startStageOrder > User.instance.regionClearStageOrder[piggyRegionNo]) {
            disableLayer.SetActive(false);
            int count = currStage.region.startStageOrder - User.instance.regionClearStageOrder[piggyRegionNo];
            startBtn.SetActive(true);
            // For example, startStageOrder 3 with 1 clear reads (2/3).
            startMsg.text = LocalizationManager.instance.GetText("FreeStart") + "\n(" + count + "/" + currStage.region.startStageOrder + ")";
            keyStartBtn.SetActive(false);
            gemStartBtn.SetActive(false);
        } else {
            disableLayer.SetActive(false);
            startBtn.SetActive(false);
            keyStartBtn.SetActive(true);
            keyCost.text = "1";
            gemStartBtn.SetActive(true);
            if (piggy.initCount < maxInitCount) {
                gemStartBtn.GetComponent<UIButton>().isEnabled = true;
                gemCost.text = gemInitCost.ToString();
            } else {
                gemStartBtn.GetComponent<UIButton>().isEnabled = false;
                gemCost.text = "0";
            }
        }
        monsterListView.InitMonsters(currStage.existMonsters);
        if (currStage.rewardPack == null) {
            for (int i = 0; i < rewardViews.Length; i++) {
                NGUITools.DestroyChildren(rewardViews[i].transform);
            }
        } else {
            // Skips entry 0 and keeps entry 1. Each later entry replaces the last kept item when
            // its itemType matches, and is appended otherwise; types A, B, B, C show the second B
            // and then C.
            List<Item> showItems = new List<Item>();
            for (int i = 0; i < currStage.rewardPack.itemList.Count; i++) {
                if (i == 0) {
                } else if (i == 1) {
                    showItems.Add(currStage.rewardPack.itemList[i]);
                } else {
                    if (showItems[showItems.Count-1].itemType == currStage.rewardPack.itemList[i].itemType) {
                        showItems[showItems.Count - 1] = currStage.rewardPack.itemList[i];
                    } else {
                        showItems.Add(currStage.rewardPack.itemList[i]);
                    }
                }
            }
            for (int i = 0; i < rewardViews.Length; i++) {
                NGUITools.DestroyChildren(rewardViews[i].transform);
                if (i < showItems.Count) {
                    // Views beyond the list are only cleared.
                    rewardViews[i].GetComponent<UIItemView>().item = showItems[i];
                }
            }
        }
    }

    /// <summary>
    /// A reported reset sets the gem restart count back to 0; the method returns the clear count.
    /// </summary>
    public int UpdateDungeonCount() {
        if (User.instance.InitDungeonCount(piggy.regionNo)) {
            piggy.initCount = 0;
        }
        return User.instance.regionClearStageOrder[piggy.regionNo];
    }
}
