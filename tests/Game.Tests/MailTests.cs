// The mailbox of the lobby; server mails (getUserMailbox, setUseRewardItem) and local mails
// (TB_Local_MailBoxList).
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MailTests {
	/// <summary>
	/// Adds a mail straight to the test server's state for the current user, with a BlueGem reward
	/// and an expiry written as a yyyyMMdd day; the first test expects a mail whose expiry day is
	/// today to be left out of the box.
	/// </summary>
	static GameServer.ServerState.Mail ServerMail(GameHarness game, string title, int count, DateTime expires) {
		GameServer.ServerState.Mail mail = new GameServer.ServerState.Mail {
			keyid = game.server.state.NextId(), userid = User.instance.userId, title = title,
			rewarditem = "BlueGem", rewarditemcnt = count, expiredate = expires.ToString("yyyyMMdd")
		};
		game.server.state.mails.Add(mail);
		return mail;
	}

	/// <summary>
	/// The due date is set before AddMail stores the mail; the tests pass DateTime.MinValue for a
	/// mail that must stay listed and a past time for one that must be dropped.
	/// </summary>
	static Mail LocalMail(string title, int count, DateTime due) {
		Mail mail = new Mail(title, Item.Create("BlueGem", count), true);
		mail.dueDate = due;
		ItemManager.instance.AddMail(mail);
		return mail;
	}

	// The mailbox as the lobby opens it, its rows built from a mail row prefab; waits for the list.
	static UIMailBox OpenBox(MainUIManager ui) {
		// The row prefab has to be in place before opening, since the rows are built from it when
		// the box opens.
		ui.mailBoxPanel.prefMailItem = LobbyLayout.Prefab<UIMail>().gameObject;
		ui.OpenMailBoxPopup();
		ServerScreens.WaitLoading();
		return ui.mailBoxPanel;
	}

	static UIMail[] Rows(UIMailBox box) {
		// Reads the grid's children at call time, so counts and titles follow whatever rows are
		// shown now.
		return box.grid.GetComponentsInChildren<UIMail>();
	}

	static string[] Titles(UIMailBox box) {
		return Rows(box).Select(r => r.titleLabel.text).ToArray();
	}

	static UIMail Row(UIMailBox box, string title) {
		// Gives null when no row has the title, so a following ConfirmReceiving would throw rather
		// than fail an assert.
		return Rows(box).FirstOrDefault(r => r.titleLabel.text == title);
	}

	static string[] Stored() {
		// Reads the stored mail list, which can still hold a mail the box no longer shows.
		return DataManager.instance.GetMailListAll().Select(m => m.title).ToArray();
	}

	[Fact]
	public void AServerMailIsReceivedOnceAndConsumedWhileLocalMailsStay() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			GameServer.ServerState.Mail gift = ServerMail(game, "Gift", 50, DateTime.Today.AddDays(7));
			ServerMail(game, "Old", 99, DateTime.Today);
			LocalMail("Local", 5, DateTime.MinValue);
			// The baseline for the gem sums: +50 from the server gift, then +5 from the local
			// mail, gives 55.
			long blue = User.instance.blueGem.value;

			UIMailBox box = OpenBox(ui);
			Assert.Contains("Gift", Titles(box));
			Assert.Contains("Local", Titles(box));
			Assert.DoesNotContain("Old", Titles(box));
			// Kept so the wait below can tell that exactly one row went away.
			int count = Rows(box).Length;

			Row(box, "Gift").ConfirmReceiving();
			// A server mail is received through a reply, so this waits up to 20 seconds for the
			// server to mark it used and for its row to leave.
			Assert.True(EngineHost.RunUntil(() => gift.usedAt != null && Rows(box).Length == count - 1, 20f));
			Assert.Equal(blue + 50, User.instance.blueGem.value);
			Assert.DoesNotContain("Gift", Titles(box));
			Assert.DoesNotContain(ItemManager.instance.GetMailList(), m => !m.isLocal);

			// Reopened, the server lists it no more.
			box.Close();
			box = OpenBox(ui);
			Assert.DoesNotContain("Gift", Titles(box));

			Row(box, "Local").ConfirmReceiving();
			// No wait is needed here: the local mail is granted at once.
			Assert.Equal(blue + 55, User.instance.blueGem.value);
			Assert.DoesNotContain("Local", Stored());
		}
	}

	[Fact]
	public void AMailConsumedElsewhereGivesNothingAndAnExpiredLocalMailIsDropped() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			GameServer.ServerState.Mail gift = ServerMail(game, "Gift", 50, DateTime.Today.AddDays(7));
			LocalMail("Gone", 7, DateTime.Now.AddHours(-1));
			LocalMail("Soon", 3, DateTime.Now.AddHours(1));
			long blue = User.instance.blueGem.value;

			UIMailBox box = OpenBox(ui);
			Assert.Contains("Soon", Titles(box));
			Assert.DoesNotContain("Gone", Titles(box));

			// Received on another device meanwhile: the server refuses, nothing is granted.
			gift.usedAt = "elsewhere";
			// The server already marks this mail used, so it refuses the receive.
			Row(box, "Gift").ConfirmReceiving();
			EngineHost.Run(1f);
			Assert.Equal(blue, User.instance.blueGem.value);
			Assert.Equal(LocalizationManager.instance.GetText("ServerFailure"), LobbyLayout.LastMessage());

			// A local mail past its time can no longer be received, and its row, at its next
			// minute's check, takes it out of the database and the box.
			ItemManager.instance.GetMailList().Single(m => m.title == "Soon").dueDate = DateTime.Now.AddSeconds(-1);
			Row(box, "Soon").ConfirmReceiving();
			Assert.Equal(blue, User.instance.blueGem.value);
			Assert.Contains("Soon", Stored());
			// 61 seconds is just over one minute, so the row's per-minute check runs once.
			EngineHost.Run(61f);
			Assert.DoesNotContain("Soon", Stored());
			Assert.DoesNotContain("Soon", Titles(box));
		}
	}

	[Fact]
	public void WithTheServerClockFarOffOrTheServerDownTheBoxListsOnlyLocalMails() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			ServerMail(game, "Gift", 50, DateTime.Today.AddDays(7));
			LocalMail("Local", 5, DateTime.MinValue);

			// Two days apart, the server is turned off for the session at the next login.
			game.server.clockOffset = TimeSpan.FromDays(2);
			// Logs in again with the offset clock and waits until the intro stops on the time
			// error.
			GAMEManager.instance.OnInit(true);
			Assert.True(EngineHost.RunUntil(() => GAMEManager.instance.introState == IntroState.Stop, 20f));
			Assert.Equal(LocalizationManager.instance.GetText("ServerTimeError"), NetworkManager.instance.errorMessage);
			UIMailBox box = OpenBox(ui);
			Assert.Contains("Local", Titles(box));
			Assert.DoesNotContain("Gift", Titles(box));
			Assert.Equal(LocalizationManager.instance.GetText("ServerFailure"), LobbyLayout.LastMessage());

			box.Close();
			// The flag is set back first so that it is the stopped server, not the flag, that
			// keeps the gift out.
			User.instance.serverEnabled = true;
			game.server.Stop();
			box = OpenBox(ui);
			Assert.Contains("Local", Titles(box));
			Assert.DoesNotContain("Gift", Titles(box));
		}
	}
}
