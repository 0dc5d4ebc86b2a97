/*
 * Shows the detail panel for a weekly dungeon. Setting dungeonNo loads the Region and rebuilds the
 * title, the image, a monster list and reward views merged across its stages, and one row per
 * stage.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIWeeklyInfo : UIBase {
    private List<Stage> stageList = new List<Stage>();
    public UILabel title;
    public UISprite dgImage;
    public UIMonsterList monsterListView;
    public GameObject[] rewardViews;
    public UIDungeonStage[] stagesInfo;

    private Region dungeon;
    /// <summary>
    /// The getter needs a prior set; each set rebuilds the whole panel.
    /// </summary>
    public string dungeonNo {
        get { return dungeon.regionNo; }
        set { 
            dungeon = GAMEManager.instance.GetRegion(value);
            InitDungeon();
        }
    }

    private void InitDungeon() {
        title.text = dungeon.name;
        dgImage.spriteName = Commons.GetDungeonSpriteName(dungeon.regionNo);
        stageList.Clear();
        List<string> monsterNos = new List<string>();
        List<Item> itemList = new List<Item>();
        // Stages with an empty stageNo are skipped, so later stages move up and take lower levels
        // in the rows.
        for (int i = 0; i < dungeon.stageCount; i++) {
            Stage stage = DataManager.instance.GetStage(dungeon.stages[i]);
            if (!string.IsNullOrEmpty(stage.stageNo)) {
                stageList.Add(stage);
                // Monsters are deduplicated and kept in first-seen order across stages.
                for (int j = 0; j < stage.existMonsters.Count; j++) {
                    if (!monsterNos.Contains(stage.existMonsters[j])) {
                        monsterNos.Add(stage.existMonsters[j]);
                    }
                }

                if (stage.rewardPack != null) {
                    for (int j = 0; j < stage.rewardPack.itemList.Count; j++) {
                        bool isExist = false;
                        // Rewards are deduplicated by itemNo, keeping the first occurrence.
                        for (int k = 0; k < itemList.Count; k++) {
                            if (itemList[k].itemNo == stage.rewardPack.itemList[j].itemNo) {
                                isExist = true;
                                break;
                            }
                        }
                        if (!isExist) {
                            itemList.Add(stage.rewardPack.itemList[j]);
                        }
                    }
                }
            }
        }
        monsterListView.InitMonsters(monsterNos);
        // Views beyond the merged reward list are only cleared.
        for (int i = 0; i < rewardViews.Length; i++) {
            NGUITools.DestroyChildren(rewardViews[i].transform);
            if (i < itemList.Count) {
                rewardViews[i].GetComponent<UIItemView>().item = itemList[i];
            }
        }
        // Entries are paired with stageList by index, and the level shown is index+1.
        for (int i = 0; i < stagesInfo.Length && i < stageList.Count; i++) {
            // Rows beyond stageList, or stages beyond the rows, are left untouched.
            stagesInfo[i].InitStage(i+1, stageList[i]);
        }
    }
}
