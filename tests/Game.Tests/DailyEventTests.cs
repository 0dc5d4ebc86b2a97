// The daily event (seven days of attendance), claimed as the lobby opens its popup.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class DailyEventTests {
	static EventItem StoredDay(int eventCount) {
		return DataManager.instance.GetDailyEventItems().Find(e => e.eventCount == eventCount);
	}

	/// <summary>
	/// Writes CompleteDate straight into the local table in the "yyyy/MM/dd HH:mm:ss" form, so a
	/// test can move a day's claim into the past between launches.
	/// </summary>
	static void SetClearDate(int eventCount, DateTime date) {
		DbAccess.instance.ExecuteQuery("update TB_Local_DailyEventItemList set CompleteDate = @0 where EventCount = @1;",
			date.ToString("yyyy/MM/dd HH:mm:ss"), eventCount);
	}

	static List<Mail> Mails() {
		return DataManager.instance.GetMailListAll();
	}

	[Fact]
	public void TheLobbyHandsOutTodaysRewardByMailOnceADay() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open(true);
			// The gem balance is kept to show that the day's reward arrives as mail, not on the
			// balance.
			long blue = User.instance.blueGem.value;
			Assert.True(ItemManager.instance.HasDailyEventItem());

			ui.InitMainView();
			Assert.True(ui.dailyEventPanel.isOpened);
			Assert.Equal(DateTime.Today, StoredDay(1).clearDate);
			Assert.Equal(DateTime.MinValue, StoredDay(2).clearDate);
			Mail mail = Assert.Single(Mails());
			Assert.Equal("BlueGem", mail.rewardNo);
			Assert.Equal(100, mail.rewardCount);
			Assert.Equal(blue, User.instance.blueGem.value);
			Assert.False(ItemManager.instance.HasDailyEventItem());

			// Closing the panel and opening the lobby and popup again on the same day must add no
			// second mail and leave day 2 unclaimed.
			ui.dailyEventPanel.Close();
			ui.InitMainView();
			ui.OpenDailyEventPopup();
			Assert.Single(Mails());
			Assert.Equal(DateTime.MinValue, StoredDay(2).clearDate);
		}
	}

	[Fact]
	public void TheNextDayGivesTheNextRewardAndAMissedDayStartsTheWeekOver() {
		// Every launch below reuses this directory, so each reopens the data the previous one
		// left; the finally block deletes it.
		string dir = GameHarness.TempDir();
		try {
			using (GameHarness game = GameHarness.Launch(true, dir)) {
				LobbyLayout.Open(true).OpenDailyEventPopup();
				// Day 1 moved to yesterday makes the next launch hand out day 2, the second mail.
				SetClearDate(1, DateTime.Today.AddDays(-1));
			}
			using (GameHarness game = GameHarness.Launch(true, dir)) {
				LobbyLayout.Open(true).OpenDailyEventPopup();
				Assert.Equal(DateTime.Today.AddDays(-1), StoredDay(1).clearDate);
				Assert.Equal(DateTime.Today, StoredDay(2).clearDate);
				Assert.Equal("UserExp", Mails()[1].rewardNo);
				// Days 1 and 2 at three and two days ago leave yesterday missed, so the next
				// launch restarts at day 1 and clears day 2; that makes the third mail.
				SetClearDate(1, DateTime.Today.AddDays(-3));
				SetClearDate(2, DateTime.Today.AddDays(-2));
			}
			using (GameHarness game = GameHarness.Launch(true, dir)) {
				LobbyLayout.Open(true).OpenDailyEventPopup();
				Assert.Equal(DateTime.Today, StoredDay(1).clearDate);
				Assert.Equal(DateTime.MinValue, StoredDay(2).clearDate);
				Assert.Equal(3, Mails().Count);
				// Day d goes to today plus d minus 9: day 1 eight days ago, day 7 two days ago;
				// yesterday is missed again, so day 1 is claimed anew and day 7 cleared.
				for (int day = 1; day <= 7; ++day)
					SetClearDate(day, DateTime.Today.AddDays(day - 9));
			}
			using (GameHarness game = GameHarness.Launch(true, dir)) {
				LobbyLayout.Open(true).OpenDailyEventPopup();
				Assert.Equal(DateTime.Today, StoredDay(1).clearDate);
				Assert.Equal(DateTime.MinValue, StoredDay(7).clearDate);
				Assert.Equal(4, Mails().Count);
			}
		}
		finally {
			Directory.Delete(dir, true);
		}
	}
	[Fact]
	public void EventRewardsOfEveryKindArriveInTheMailbox() {
		using (GameHarness game = GameHarness.Launch()) {
			LobbyLayout.Open();
			int mails = Mails().Count;
			// Set so that the chest among these items is mailed too.
			ItemManager.instance.chestGoToMail = true;
			foreach (string itemNo in new[] { "BronzeCoin", "Item0101", "Item0201", "Item0300", "Item0501", "ChestNone0" }) {
				Item item = Item.Create(itemNo, 1);
				item.mode = ItemMode.Event;
				Assert.True(item.ApplyItem());
				// Each item adds exactly one mail, and it is last in the list.
				Assert.Equal(++mails, Mails().Count);
				Assert.Equal(itemNo, Mails()[mails - 1].rewardNo);
			}
		}
	}
}
