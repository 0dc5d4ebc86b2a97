// J13: quests and achievements, from the quest popup of the lobby.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class QuestTests {
	static Quest Stored(string questNo) {
		return DataManager.instance.GetQuestsAll().Find(q => q.questNo == questNo);
	}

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
			Assert.Equal(QuestState.Completable, row.quest.currState);
			Assert.Null(Row(ui, "Quest0102"));

			long pink = User.instance.pinkGem.value;
			long exp = User.instance.experience;
			row.Complete();
			Assert.Equal(pink + 10, User.instance.pinkGem.value);
			Assert.Equal(exp + 50, User.instance.experience);
			Assert.Equal(QuestState.Complete, Stored("Quest0101").currState);
			Assert.Equal(QuestState.Active, Stored("Quest0102").currState);
			Assert.Equal(QuestState.Active, Row(ui, "Quest0102").quest.currState);
		}
	}

	[Fact]
	public void OnlyActiveQuestsOfTheKeyAdvanceAndARewardIsClaimedOnceWhenComplete() {
		using (GameHarness game = GameHarness.Launch()) {
			Quest monthly = QuestManager.instance.GetQuest("Quest0006");
			Quest locked = QuestManager.instance.GetQuest("Quest0102");
			Assert.Equal(QuestState.Active, monthly.currState);
			Assert.Equal(QuestState.Deactive, locked.currState);

			QuestManager.instance.AchieveQuest(QuestType.Others, "Shop");
			QuestManager.instance.AchieveQuest(QuestType.ClearStage, "Stage0010");
			Assert.Equal(0, monthly.currClearedCount);
			Assert.Equal(0, locked.currClearedCount);

			long pink = User.instance.pinkGem.value;
			Assert.Empty(monthly.SetComplete());
			Assert.Equal(pink, User.instance.pinkGem.value);

			QuestManager.instance.AchieveQuest(QuestType.Others, "Rullet", 12);
			Assert.Equal(QuestState.Completable, Stored("Quest0006").currState);
			Assert.Equal(10, Stored("Quest0006").currClearedCount);
			monthly.SetComplete();
			monthly.SetComplete();
			Assert.Equal(pink + 10, User.instance.pinkGem.value);
			Assert.Equal(QuestState.Complete, Stored("Quest0006").currState);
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
			Quest weekly = QuestManager.instance.GetQuest("Quest0005");
			weekly.currState = QuestState.Complete;

			QuestManager.instance.RefreshQuest();
			Assert.Equal(3, daily.FindAll(q => q.currState == QuestState.Active).Count);
			Assert.Single(daily.FindAll(q => q.currState == QuestState.Deactive));
			foreach (Quest q in daily) {
				Assert.Equal(0, Stored(q.questNo).currClearedCount);
				Assert.Equal(q.currState, Stored(q.questNo).currState);
			}
			Assert.Equal(QuestState.Complete, weekly.currState);
		}
	}
}
