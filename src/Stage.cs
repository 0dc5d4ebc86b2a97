/*
 * Holds a stage definition and rolls its clear rewards. GetRewards draws at most one chest from
 * the cumulative chestRates, then rolls each rewardPack item at its own rate.
 */
using UnityEngine;
using System.Collections.Generic;

public struct Stage {
    public const int minUserLevelWeekly = 4;
    public const int minUserLevelPiggy = 3;
    public string stageNo;
    public string stageName;
    public int stageLevel;
    public int stageOrder;
    /// <summary>
    /// Taken from the region, so the stage has no difficulty field of its own.
    /// </summary>
    public int difficulty {
        get {
            return region.difficulty;
        }
    }
    public string nextStageNo;
    public Region region;
    public string bossNo;
    public float maxStageFrame;
    public float startBossTime;
    public float maxPlayTime;
    public string bgObjectName;
    public float bgOffset;
    public int enableMinLevel;
    public int initCost;
    public string clearDescription;
    public int clearExp;
    public EnemyMode enemyMode;
    public List<string> existMonsters;
    public List<StageFrame> unitFrameList;
    public List<string> missionIdList;
    public float[] chestRates;
    public ItemPack rewardPack;

    public static int maxStageCountInRegion = 5;

    public List<Item> GetRewards() {
        List<Item> rewards = new List<Item>();

        float rnd = UnityEngine.Random.Range(0f, 1f);
        float temp = 0;

        // Rates are summed until the total passes rnd. For rates 0.5, 0.3 and 0.2 with rnd 0.6,
        // index 1 is chosen. If no chest exists for that index, the loop moves on to the next
        // index. If the rates sum below rnd, no chest is added.
        for (int i = 0; i < chestRates.Length; i++) {
            temp += chestRates [i];
            if (rnd < temp) {
                Chest chest = null;
                chest = DataManager.instance.GetChest (Commons.GetChestNoByIndex (i, region.type));
                if (chest != null) {
                    rewards.Add (chest);
                    break;
                }
            }
        }

        if (rewardPack != null) {
            for (int i = 0; i < rewardPack.itemList.Count; i++) {
                // A rate of exactly 1 always drops the item; otherwise Random.value must fall
                // below the rate.
                if (rewardPack.itemRates [i] == 1 || UnityEngine.Random.value < rewardPack.itemRates [i]) {
                    Item item = Item.Create (rewardPack.itemList [i].itemNo, rewardPack.itemList [i].currCount);
                    if (item != null) {
                        if (item.itemType == ItemType.SoulStone) {
                            SoulStone soulstoneItem = item as SoulStone;
                            // A random soul stone is replaced by its realSoulStone before it is
                            // added.
                            if (soulstoneItem.isRandom) {
                                rewards.Add (soulstoneItem.realSoulStone);
                            } else {
                                rewards.Add (item);
                            }
                        } else {
                            rewards.Add (item);
                        }
                    }
                }
            }
        }

        return rewards;
    }
}
