/*
 * Describes one PvP rank tier, and reward builds a new Item from rewardNo and rewardCount on every
 * read.
 */
using UnityEngine;

public class PvPClass {
    public string pvpRankType;
    public int pvpRankId;
    public string pvpRankName;
    public int rankCondition;
    public float rateCondition;
    public string rewardNo;
    public int rewardCount;
    public string objectId;

    public Item reward {
        get {
            return Item.Create(rewardNo, rewardCount);
        }
    }
}
