/*
 * Decides whether a set of unit coins meets a mission's minimum bronze, silver and gold unit
 * counts.
 */
using System.Collections.Generic;
using UnityEngine;

public struct Mission {
    public string missionNo;
    public string objectId;
    public int bronzeCount;
    public int silverCount;
    public int goldCount;
    public Condition reward;

    /// <summary>
    /// Each non-empty coin adds the units on both its sides, and unitList makes each unit count
    /// once however many coins carry it. For example, coins A/B and A/C give three distinct units.
    /// With ranks Bronze, Bronze and Silver, the check passes for bronzeCount 2 and silverCount 1
    /// but fails for goldCount 1.
    /// </summary>
    public bool CheckCount(Coin[] unitCoins) {
        List<Unit> unitList = new List<Unit>();

        int br = 0;
        int sr = 0;
        int gr = 0;

        for (int i = 0; i < unitCoins.Length; i++) {
            if (unitCoins[i] == null || unitCoins[i].kind == CoinKind.None) {
                continue;
            }

            Unit unit = unitCoins[i].sides[0] as Unit;
            if (!unitList.Contains(unit)) {
                unitList.Add(unit);
                switch(unit.rank) {
                case CoinRank.Bronze:
                    br++;
                    break;
                case CoinRank.Silver:
                    sr++;
                    break;
                case CoinRank.Gold:
                    gr++;
                    break;
                }
            }
            unit = unitCoins[i].sides[1] as Unit;
            if (!unitList.Contains(unit)) {
                unitList.Add(unit);
                switch(unit.rank) {
                case CoinRank.Bronze:
                    br++;
                    break;
                case CoinRank.Silver:
                    sr++;
                    break;
                case CoinRank.Gold:
                    gr++;
                    break;
                }
            }
        }

        // Any rank below its minimum fails the check, while counts above a minimum are fine.
        if (br < bronzeCount || sr < silverCount || gr < goldCount) {
            return false;
        }

        return true;
    }
}
