/*
 * Models an owned coin whose two sides are units, plus the rates used to roll coins out of chests.
 * Add and Use change haveCount and save through DataManager; Add also unlocks side units and fires
 * quests. Extract spends coins through Use and converts them to material items. CoinRate splits a
 * number of coins across random coins of one rank.
 */
using UnityEngine;
using System.Collections.Generic;

public class Coin {
	public string coinNo = string.Empty; // 코인 No
	public string coinName; // 코인 이름
	public int haveCount; // 코인 보유 수
	public CoinKind kind; // 코인 종류
	public CoinRank rank; // 코인 등급
	public int extMinCount; // 추출가능 코스트 수량 최저치
	public int extMaxCount; // 추출가능 코스트 수량 최대치
	public float extElemRate; // 특정 속성 코스트 획득 확률
	public float extLightRate; // 속성과 무관한 코스트 획득 확률
	public int manaCost; // 코인 마나 코스트
	public CoinSide[] sides; // 코인 양면
	public string extItemNo = string.Empty;//코인 추출시 아이템코드 (분해코인 - 의미없음)

	public long totalCount;//누적 횟수

	public Coin() :base() {
		coinNo = string.Empty;
	}

	public Coin(CoinRank r) : base() {
		coinNo = string.Empty;
		rank = r;
		sides = new CoinSide[2];
	}

	public int Add(int count) {
		// The new-coin quest fires only on the first gain ever, judged by totalCount, which Use
		// never lowers.
		if(totalCount == 0 && count > 0)
			  QuestManager.instance.AchieveQuest(QuestType.GetNewCoin, rank.ToString(), 1);

		haveCount += count;
		totalCount += count;
		// A side at level 0 is locked. It is raised to level 1, saved and registered, and its
		// level-1 battle score is added to the user score.
		if(sides[0].level == 0) {
			sides[0].level = 1;
			Unit u = sides[0] as Unit;
			DataManager.instance.UpdateUnitInfo(u, true);
			UnitManager.instance.SetNewUnit(u);
			User.instance.AddUserScore(u.GetBattleScore(1));
		}
		if(sides[1].level == 0) {
			sides[1].level = 1;
			Unit u = sides[1] as Unit;
			DataManager.instance.UpdateUnitInfo(u, true);
			UnitManager.instance.SetNewUnit(u);
			User.instance.AddUserScore(u.GetBattleScore(1));
		}
		QuestManager.instance.AchieveQuest(QuestType.GetCoin, rank.ToString(), count);
		DataManager.instance.UpdateCoinInfo(this);
		return haveCount;
	}


	/// <summary>
	/// 코인 사용 - 덱에 넣어줄 때 사용
	/// </summary>
	/// <param name="count"></param>
	/// <returns></returns>
	public int Use(int count) {
		// Nothing changes when there are too few coins; the negative shortfall is returned
		// instead. For example, haveCount 2 and count 5 give -3, which Extract treats as failure.
		if(haveCount < count) {
			return haveCount - count;
		}
		haveCount -= count;
		DataManager.instance.UpdateCoinInfo(this);
		return haveCount;
	}


	/// <summary>
	/// 코인 보유량만큼 코인 분해해서 재료를 획득
	/// </summary>
	/// <param name="count"></param>
	/// <returns></returns>
	public List<Item> Extract(int count, bool apply = true) {
		if(Use(count) < 0)
			return null;

		QuestManager.instance.AchieveQuest(QuestType.ExtractCoin, rank.ToString(), count);

		var tempList = new List<Item>();

		// Indexes 0 to 5 are fixed (parts, side 0 element, side 1 element, Light, side 0 and side
		// 1 soul stones), and the loop below relies on them.
		tempList.Add(Item.Create(ItemType.CoinPart, rank.ToString(), false));
		tempList.Add(Item.Create(ItemType.Element, sides[0].type.ToString(), false));
		tempList.Add(Item.Create(ItemType.Element, sides[1].type.ToString(), false));
		tempList.Add(Item.Create(ItemType.Element, "Light", false));
		tempList.Add(Item.Create(ItemType.SoulStone, sides[0].no, false));
		tempList.Add(Item.Create(ItemType.SoulStone, sides[1].no, false));

		for(int i = 0; i < count; i++) {
			tempList[4].Add(1);
			tempList[5].Add(1);
			// The + 1 makes the part count inclusive: extracting 2 coins with a range of 1 to 3
			// yields 2 to 6 parts.
			tempList[0].Add((int)Random.Range(extMinCount, extMaxCount + 1));
			// Random.value can return 1.0, so the equality check makes a rate of 1 always succeed.
			if(extElemRate == 1.0f || Random.value < extElemRate) {
				if(Random.Range(0,2) == 0){
				tempList[1].Add(1);
				}else {
				tempList[2].Add(1);
				}
			}
			if(extLightRate == 1.0f || Random.value < extLightRate) {
				tempList[3].Add(1);
			}
		}
		// Empty entries are removed only after the loop so the fixed indexes stay valid. The i--
		// keeps the next entry from being skipped.
		for(int i = 0; i < tempList.Count; i++) {
			if(tempList[i].currCount == 0) {
				tempList.RemoveAt(i--);
				continue;
			} else {
				if(apply)
					tempList[i].ApplyItem();
			}
		}

		return tempList;
	}
	public int GetBattleScore() {
		int coinScore = 0;

		if(kind == CoinKind.Unit)
			coinScore = (sides[0] as Unit).GetBattleScore(sides[0].level) + (sides[1] as Unit).GetBattleScore(sides[1].level);
		return coinScore;
	}
}

public class CoinRate {
	public CoinRank rank; // 추출과 코스트를 올릴 때 사용
	public int maxVariety; // 최대 가짓수 Ex) 5
	public float existRate; // 코인 등장률
	public int minCount; // 해당 코인 최소 수량
	public int maxCount; // 해당 코인 최대 수량
	
	public CoinRate() : base() {
		
	}
	
	public List<Item> GenerateCoinItems(ElementType type, int coinVariety, int coinCount) {
		List<Item> coinItems = new List<Item>();
		List<Coin> coins = DataManager.instance.GetRandomCoins(rank, type, maxVariety);
		
		// Runs at most min(maxVariety, coinVariety) times, and a failed existRate roll still uses
		// up a turn. The last turn takes everything left, so it stops when that exceeds maxCount.
		for(int i = 0; i < maxVariety && i < coinVariety; i++) {
			if(coinCount < minCount) {
				break;
			} else {
				if(coinVariety - 1 == i) {
					if(coinCount > maxCount) {
						break;
					}
				}
			}
			if(existRate == 1.0f || Random.value < existRate) {
				int count = 0;
				if(coinVariety - 1 == i) {
					count = coinCount;
				} else {
					if(maxCount > coinCount) {
						// The top of the range is excluded: minCount 1, maxCount 5 and 10 coins
						// left give a count of 1 to 4.
						count = Random.Range(minCount, coinCount);
					} else {
						count = Random.Range(minCount, maxCount);
					}
				}
				CoinItem item = new CoinItem(coins[i], count);
				coinItems.Add(item);
				coinCount -= count;
			}
		}
		return coinItems;
	}
	
	//bronse , silver  이런 것들 꺼내는 
	public static List<Item> GenerateLeftCoinItems(CoinRank rank, ElementType type, int coinVariety, int coinCount) {
		List<Item> coinItems = new List<Item>();
		List<Coin> coins = DataManager.instance.GetRandomCoins(rank, type, coinVariety);
		
		for(int i = 0; i < coinVariety; i++) {
			// Holds back one coin for each later kind. With variety 3 and count 6, the first kind
			// gets 1 to 3; after 2, the second gets 1 to 2 of the 4 left; the last kind takes the
			// rest.
			int minCount = coinCount - ((coinVariety - i) - 1);
			int count = Random.Range(1, minCount);
			if(coinVariety - 1 == i)
				count = coinCount;
			
			CoinItem item = new CoinItem(coins[i], count);
			coinItems.Add(item);
			coinCount -= count;
		}
		return coinItems;
	}
}
