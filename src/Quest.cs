/*
 * Models a countable quest that moves from Active to Completable when enough progress is reported,
 * then to Complete when its rewards are claimed. Renewal returns it to a fresh state. Claiming an
 * Achievement also activates each follow-up achievement that QuestManager finds, and returns those
 * achievements to the caller.
 */
using UnityEngine;
using System.Collections.Generic;

public class Quest {

	public string questNo = string.Empty;
	public QuestType type;
	public TimeInterval interval;
	public string name = string.Empty;
	public string description = string.Empty;
	public string[] typeKeyList = new string[0];
	public int level;
	public System.DateTime createTime;
	public int currClearedCount;
	public int clearCount;
	public Item[] rewards = new Item[3];
	public QuestState currState;

	public Quest() {
	}

	/// <summary>
	/// Only the first key is used here, while HasTypeKey checks all of them.
	/// </summary>
	public string typeKey {
		get {
			if (typeKeyList.Length > 0) {
				return typeKeyList[0];
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// Progress counts only while the quest is Active and is capped at clearCount. With clearCount
	/// 3 and 2 done, SetAchieve(2) stores 3, sets Completable and returns true.
	/// </summary>
	public bool SetAchieve(int count = 1, bool update = true) {
		if (currState == QuestState.Active) {
			currClearedCount += count;
			if (currClearedCount >= clearCount) {
				currClearedCount = clearCount;
				currState = QuestState.Completable;
				if (update) {
					DataManager.instance.UpdateQuest(this);
				}
				return true;
			} else {
				if (update) {
					DataManager.instance.UpdateQuest(this);
				}
			}
		}
		return false;
	}

	public List<Item> GetRewardList() {
		return new List<Item>(rewards);
	}

	/// <summary>
	/// Only a Completable quest is claimed. Otherwise nothing is applied and an empty list is
	/// returned.
	/// </summary>
	public List<Quest> SetComplete() {

		List<Quest> newAchieveList = new List<Quest>();
		if (currState == QuestState.Completable) {
			currState = QuestState.Complete;
			for (int i = 0; i < rewards.Length; i++) {
				if (rewards[i] != null) {
					rewards[i].ApplyItem();
				}
			}
			if (this is Achievement) {
				Achievement ac = this as Achievement;
				string[] nextAchieves = ac.nextAchieves;
				for (int i = 0; i < nextAchieves.Length; i++) {
					Achievement nextAc = QuestManager.instance.GetAchievement(nextAchieves[i]);
					if (nextAc != null) {
						nextAc.Renewal(QuestState.Active, true);
						newAchieveList.Add(nextAc);
					}
				}
			}

			DataManager.instance.UpdateQuest(this);
		}

		return newAchieveList;
	}

	/// <summary>
	/// Clearing isApplied on each reward lets the same Item objects be applied again on the next
	/// completion.
	/// </summary>
	public void Renewal(QuestState newState = QuestState.Active, bool update = true) {
		createTime = System.DateTime.Now;
		currClearedCount = 0;
		currState = newState;

		for (int i = 0; i < rewards.Length; i++) {
			if (rewards[i] != null) {
				rewards[i].isApplied = false;
			}
		}

		if (update) {
			DataManager.instance.UpdateQuest(this);
		}
	}

	public void SetKeyValue(string keyValue) {
		typeKeyList = Commons.ParseAll(keyValue, ',');

	}

	public bool HasTypeKey(string key) {
		for (int i = 0; i < typeKeyList.Length; i++) {
			if (typeKeyList[i] == key) {
				return true;
			}
		}
		return false;
	}
}
