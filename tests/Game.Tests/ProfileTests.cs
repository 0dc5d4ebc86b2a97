// The profile popup of the lobby: profile info sent and read back (setFlipperInfo), rename
// (getCheckDuplication, setNickName).
using System;
using UnityEngine;
using Xunit;

public class ProfileTests {
	// The profile popup as the lobby opens it; waits for the server's reply.
	static UIUserProfile OpenProfile(MainUIManager ui) {
		// The lobby layout gives the profile window no exp bar, so one is added as a child. This
		// is the same way LobbyLayout's UnitView adds one.
		UIUserProfile profile = ServerScreens.Window<UIUserProfile>(ui);
		profile.expBar = LobbyLayout.Child<UIExpBar>(profile.transform);
		ui.profilePanel = profile;
		ui.OpenUserProfilePopup();
		ServerScreens.WaitLoading();
		return profile;
	}

	// The name typed on the label, then the rename button; waits for the server.
	static void Rename(UIUserProfile profile, string name) {
		profile.userName.text = name;
		profile.ConfirmRename();
		// Half a second gives the duplicate check and the rename request time to reach the server
		// and come back.
		EngineHost.Run(0.5f);
	}

	/// <summary>
	/// Reads the user row back from the database rather than User.instance, so the asserts check
	/// what was stored.
	/// </summary>
	static User Stored() {
		return DataManager.instance.GetUserInfo();
	}

	[Fact]
	public void TheProfileIsSentAndAFreeThenAPaidRenameIsStoredHereAndOnTheServer() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			GameServer.ServerState.User me = game.server.state.users[User.instance.userId];
			// Set on the server before opening, this rank reaches the popup as "3". The weekly
			// rank left unset shows "-", and the PvP week score starts at 1000.
			me.raidBestWeekRank = 3;
			UIUserProfile profile = OpenProfile(ui);
			// Opening the profile sent the level and score to the server (setFlipperInfo).
			Assert.True(me.flipperSent);
			Assert.Equal(User.instance.level, me.level);
			Assert.Equal(User.instance.userScore, me.score);
			Assert.Equal(me.score.ToString(), profile.userScore.text);
			Assert.Equal("1000", profile.pvpWeekScore.text);
			Assert.Equal("-", profile.bestWeekRanking.text);
			Assert.Equal("3", profile.raidBestWeekRanking.text);

			// The first rename is free. It is stored locally with renameCount 1, sent to the
			// server and shown on the lobby label.
			Rename(profile, "Hero1");
			Assert.Equal("Hero1", me.nickname);
			Assert.Equal("Hero1", Stored().nickName);
			Assert.Equal(1, Stored().renameCount);
			Assert.Equal("Hero1", ui.playerNickName.text);
			Assert.Equal(LocalizationManager.instance.GetText("RenameSuccess"), LobbyLayout.LastMessage());

			// The second costs 200 pink gems, once the player accepts the price.
			Money.pinkGem.Add("Test", 300, false);
			long pink = Money.pinkGem.value;
			Rename(profile, "Hero2");
			Assert.Equal("Hero1", me.nickname);
			ServerScreens.PressOK();
			EngineHost.Run(0.5f);
			Assert.Equal("Hero2", me.nickname);
			Assert.Equal(pink - 200, Money.pinkGem.value);
			Assert.Equal(2, Stored().renameCount);
		}
	}

	[Fact]
	public void ATakenEmptyOrInvalidNameOrNoGemsOrNoRenamesLeftChangeNothing() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			// A second server user holds "Taken", so the duplicate check refuses that name.
			game.server.state.users["900"] = new GameServer.ServerState.User { userid = "900", nickname = "Taken" };
			User.instance.nickName = "Old";
			UIUserProfile profile = OpenProfile(ui);

			// A rename to the current name is refused before any duplicate check.
			Rename(profile, "Old");
			Assert.Equal(LocalizationManager.instance.GetText("NotModifiedName"), LobbyLayout.LastMessage());
			Rename(profile, "Taken");
			Assert.Equal(LocalizationManager.instance.GetText("DuplicateName"), LobbyLayout.LastMessage());
			// Empty, one letter, and a space with punctuation are all refused. None of them counts
			// as a rename or reaches the server.
			foreach (string bad in new[] { "", "A", "Bad name!" }) {
				Rename(profile, bad);
				Assert.Equal(LocalizationManager.instance.GetText("InvalidateName"), LobbyLayout.LastMessage());
			}
			Assert.Equal(0, Stored().renameCount);
			Assert.Equal("", game.server.state.users[User.instance.userId].nickname);

			// At three renames a paid rename is offered. With no gems, accepting the price is
			// refused.
			User.instance.renameCount = 3;
			Money.pinkGem.Use("Test", Money.pinkGem.value, false);
			Rename(profile, "Rich");
			ServerScreens.PressOK();
			Assert.Equal(LocalizationManager.instance.GetText("PinkGemShortage"), LobbyLayout.LastMessage());

			// At four renames the limit message comes at once, with no price prompt, and the
			// server name stays empty.
			User.instance.renameCount = 4;
			Rename(profile, "Late");
			Assert.Equal(LocalizationManager.instance.GetText("LimitRenameMsg"), LobbyLayout.LastMessage());
			Assert.Equal("", game.server.state.users[User.instance.userId].nickname);
		}
	}

	[Fact]
	public void WithTheServerDownTheProfileFailsAndCloses() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			// With the server stopped, opening the profile fails with ServerFailure, and pressing
			// OK closes it.
			game.server.Stop();
			UIUserProfile profile = OpenProfile(ui);
			Assert.Equal(LocalizationManager.instance.GetText("ServerFailure"), LobbyLayout.LastMessage());
			ServerScreens.PressOK();
			Assert.False(profile.isOpened);
		}
	}
}
