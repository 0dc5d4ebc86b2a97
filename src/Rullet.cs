/*
 * Manages a daily roulette. Init resets the use and reroll counters on a new day, or spends one
 * reroll, and then picks a random roulette number from DataManager's candidates. Use counts spins
 * and sets the time of the next allowed spin.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Rullet {
	
	public bool isInit;

	public System.DateTime initDate;
	public System.DateTime usableDate;

	public int rulletNo;
	public const int maxUseCount = 1;
	public const int maxAdsCount = 10;
	public int useCount;
	public const int freeInitCount = 3;
	public const int pinkGemInitCount = 3;
	public int initCount;
	public string userId = string.Empty;
	
	public List<Item> rulletItems = new List<Item>();

	public Rullet() {

	}

	public TimeSpan remainTime {
		get {
			TimeSpan temp = this.usableDate - System.DateTime.Now;
			return temp;
		}
	}
	
	/// <summary>
	/// The first use is the regular spin, so later uses count as ads: useCount 3 gives 2.
	/// </summary>
	public int adsCount {
		get {
			if (useCount < 1)
				return 0;
			return this.useCount - 1;
		}
	}
	
	public bool isUsable {
		get {
			if (useCount >= (maxAdsCount+1)) {
				return false;
			}
			if (this.usableDate > System.DateTime.Now) {
				return false;
			}
			return true;
		}
	}

	public int Init(bool isStartInit = false) {
		if (this.initDate < System.DateTime.Today) {
			this.initDate = System.DateTime.Now;
			this.useCount = 0;
			this.initCount = 0;
		} else {
			if (isStartInit) {
				return this.rulletNo;
			}
			// Up to six rerolls are allowed per day, three free and three paid. Past that limit,
			// and on a same-day start call, the current number is kept.
			if (this.initCount >= (freeInitCount+pinkGemInitCount)) {
				return this.rulletNo;
			}
			this.initCount++;
			this.initDate = System.DateTime.Now;
		}
		
		List<int> list = DataManager.instance.GetRulletIndexes(this.rulletNo);
		this.rulletNo = list[UnityEngine.Random.Range(0, list.Count)];

		DataManager.instance.UpdateRullet(this, true);
	
		return this.rulletNo;
	}
	
	public bool Use(bool inAds = false) {

		if (useCount < (maxAdsCount+1))
			useCount++;
		else
			return false;

		if (inAds) {
			// A spin from an ad blocks the next spin for ten minutes, as isUsable checks
			// usableDate.
			usableDate = System.DateTime.Now + TimeSpan.FromMinutes(10);
		}
		else {
			usableDate = System.DateTime.Now;
		}

		DataManager.instance.UpdateRullet(this, false);

		ItemManager.instance.UpdateRulletState();

		return true;
	}
}
