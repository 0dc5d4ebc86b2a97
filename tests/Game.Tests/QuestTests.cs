// Quests and achievements, from the quest popup of the lobby.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks quest and achievement progress through QuestManager against the copies DataManager
/// stores, and the rows the lobby's quest popup lists. Stored reads DataManager's list, so each
/// check on it shows what was saved, not only the in-memory quest. Row finds a quest's row on the
/// popup's current tab. The tests cover completing an achievement that activates the next one,
/// advancing only active quests of the matching key, claiming a reward once, and the daily refresh.
/// </summary>
public class QuestTests {
	static Quest Stored(string questNo) {
		return DataManager.instance.GetQuestsAll().Find(q => q.questNo == questNo);
	}

	/// <summary>
	/// Null when no row on the tab shown carries that quest number, which is how a quest not yet
	/// listed is detected.
	/// </summary>
	static UIQuestItem Row(MainUIManager ui, string questNo) {
		foreach (UIQuestItem row in ui.questPanel.questGrid.GetComponentsInChildren<UIQuestItem>())
			if (row.quest.questNo == questNo)
				return row;
		return null;
	}

	[Fact]
	public void ClearingTheStageCompletesTheAchievementWhoseRewardActivatesTheNext() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			QuestManager.instance.AchieveQuest(QuestType.ClearStage, "Stage0005");
			ui.OpenQuestPopup();
			ui.questPanel.SetAchievement();
			UIQuestItem row = Row(ui, "Quest0101");
			// Clearing Stage0005 is what makes Quest0101 claimable; Quest0102 is not listed before
			// that claim.
			Assert.Equal(QuestState.Completable, row.quest.currState);
			Assert.Null(Row(ui, "Quest0102"));

			long pink = User.instance.pinkGem.value;
			long exp = User.instance.experience;
			row.Complete();
			Assert.Equal(pink + 10, User.instance.pinkGem.value);
			Assert.Equal(exp + 50, User.instance.experience);
			Assert.Equal(QuestState.Complete, Stored("Quest0101").currState);
			Assert.Equal(QuestState.Active, Stored("Quest0102").currState);
			// The popup's own row is checked too, so the shown list follows the stored state after
			// the claim.
			Assert.Equal(QuestState.Active, Row(ui, "Quest0102").quest.currState);

			// Every quest the main menu's badge counts is listed on one of the popup's tabs.
			foreach (Quest q in QuestManager.instance.GetQuestList())
				q.currState = QuestState.Completable;
			ui.questPanel.SetDailyQuest();
			// One frame passes after each tab switch before its rows are counted.
			EngineHost.Step();
			int rows = ui.questPanel.questGrid.GetComponentsInChildren<UIQuestItem>().Length;
			ui.questPanel.SetAchievement();
			EngineHost.Step();
			rows += ui.questPanel.questGrid.GetComponentsInChildren<UIQuestItem>().Length;
			// The badge count must equal the daily rows plus the achievement rows.
			Assert.Equal(QuestManager.instance.GetCompletableQuestCount(), rows);
		}
	}

	[Fact]
	public void OnlyActiveQuestsOfTheKeyAdvanceAndARewardIsClaimedOnceWhenComplete() {
		using (GameHarness game = GameHarness.Launch()) {
			// The daily quest for bronze coins, made active as the day's draw may make it.
			Quest bronze = QuestManager.instance.GetQuest("Quest0004");
			bronze.currState = QuestState.Active;
			Quest locked = QuestManager.instance.GetQuest("Quest0102");
			Assert.Equal(QuestState.Deactive, locked.currState);

			// A silver coin does not match the bronze quest's key, and a stage clear does not
			// advance the deactivated Quest0102, so neither count moves.
			QuestManager.instance.AchieveQuest(QuestType.GetCoin, "Silver");
			QuestManager.instance.AchieveQuest(QuestType.ClearStage, "Stage0010");
			Assert.Equal(0, bronze.currClearedCount);
			Assert.Equal(0, locked.currClearedCount);

			long blue = User.instance.blueGem.value;
			// Claiming before completion yields no rewards and no blue gems.
			Assert.Empty(bronze.SetComplete());
			Assert.Equal(blue, User.instance.blueGem.value);

			QuestManager.instance.AchieveQuest(QuestType.GetCoin, "Bronze", 7);
			Assert.Equal(QuestState.Completable, Stored("Quest0004").currState);
			// Seven bronze coins against a goal of five: the cleared count stops at 5.
			Assert.Equal(5, Stored("Quest0004").currClearedCount);
			bronze.SetComplete();
			bronze.SetComplete();
			// The second claim adds nothing: 30 blue gems in total.
			Assert.Equal(blue + 30, User.instance.blueGem.value);
			Assert.Equal(QuestState.Complete, Stored("Quest0004").currState);
		}
	}

	[Fact]
	public void ADayLaterYesterdaysDailyQuestsStartOverWithThreeActive() {
		using (GameHarness game = GameHarness.Launch()) {
			List<Quest> daily = QuestManager.instance.GetQuestList(TimeInterval.Day);
			Assert.Equal(4, daily.Count);
			foreach (Quest q in daily) {
				q.currState = QuestState.Complete;
				q.currClearedCount = q.clearCount;
				q.createTime = DateTime.Today.AddDays(-1);
			}
			QuestManager.instance.RefreshQuest();
			// Of the four daily quests, three are drawn active and one stays deactivated.
			Assert.Equal(3, daily.FindAll(q => q.currState == QuestState.Active).Count);
			Assert.Single(daily.FindAll(q => q.currState == QuestState.Deactive));
			foreach (Quest q in daily) {
				Assert.Equal(0, Stored(q.questNo).currClearedCount);
				Assert.Equal(q.currState, Stored(q.questNo).currState);
			}
		}
	}
}
