// The rankings popup of the profile (getUserRanking, getTotalPvPRanking, getTotalRaidRanking),
// the PvP popup's week ranking (getWeekPvpRanking) and another player's PvP deck (getUserPvpInfo).
// The raid week ranking and raid deck are in RaidTests.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the profile's rankings popup and the PvP popup's week ranking against players put
/// straight into the game server's state. OpenRankings builds the popup and waits for tab 0. Tab
/// switches tabs and lets a second pass. Names reads the player names the grid lists. Player adds a
/// rival with one win and the given scores. The player's own place is read from User.instance and
/// its own row, never from the grid.
/// </summary>
public class RankingTests {
	// The rankings popup with its three tabs, as the profile holds it; opened, it waits for tab 0.
	static UIRankingPopup OpenRankings(MainUIManager ui) {
		UIRankingPopup ranking = ServerScreens.Window<UIRankingPopup>(ui, 3);
		ranking.rankGrid = LobbyLayout.Grid(ranking.transform);
		ranking.rankScrollView = ranking.rankGrid.transform.parent.GetComponent<UIScrollView>();
		ranking.myUserRanking = LobbyLayout.Child<UIPvPRankingItem>(ranking.transform);
		// Each tab has its own row for the player; the user and PvP tabs share one row prefab.
		ranking.myPvPTotalRanking = LobbyLayout.Child<UIPvPRankingItem>(ranking.transform);
		ranking.myRaidTotalRanking = LobbyLayout.Child<UIRaidRankingItem>(ranking.transform);
		ranking.prefUserRankingItem = ranking.prefPvPRankingItem = LobbyLayout.Prefab<UIPvPRankingItem>().gameObject;
		ranking.prefRaidRankingItem = LobbyLayout.Prefab<UIRaidRankingItem>().gameObject;
		ranking.Open();
		ServerScreens.WaitLoading();
		return ranking;
	}

	/// <summary>
	/// PvP-style rows first, then raid rows, so the same helper reads every tab's grid.
	/// </summary>
	static string[] Names(UIGrid grid) {
		return grid.GetComponentsInChildren<UIPvPRankingItem>().Select(r => r.userName.text)
			.Concat(grid.GetComponentsInChildren<UIRaidRankingItem>().Select(r => r.userName.text)).ToArray();
	}

	// A tab shows no loading; its reply is in within a second.
	static void Tab(UIRankingPopup ranking, int tab) {
		ranking.SelectTab(ranking.tabBtns[tab]);
		EngineHost.Run(1f);
	}

	static void Player(GameHarness game, string id, string name, int score, int pvpTotal, long raidTotal, string deck = "") {
		// flipperSent, one total win and one week win are set on each rival; the PvP total also
		// serves as the week score.
		game.server.state.users[id] = new GameServer.ServerState.User {
			userid = id, nickname = name, flipperSent = true, score = score, totalWin = 1, totalScore = pvpTotal,
			weekWin = 1, weekScore = pvpTotal, raidTotalScore = raidTotal, pvpDeck = deck
		};
	}

	[Fact]
	public void TheRankingsListThePlayersInOrderAndShowARivalsDeck() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			GameServer.ServerState.User me = game.server.state.users[User.instance.userId];
			me.flipperSent = true;
			me.score = 500;
			me.raidTotalScore = 3000;
			Player(game, "901", "Ace", 900, 1200, 7000);
			Player(game, "902", "Bob", 100, 900, 0);

			UIRankingPopup ranking = OpenRankings(ui);
			// Tab 0 lists Ace (900) and Bob (100) but not the player, whose 500 ranks second.
			Assert.Equal(new[] { "Ace", "Bob" }, Names(ranking.rankGrid));
			Assert.Equal(2, User.instance.userRanking);
			Tab(ranking, 1);
			Assert.Equal(new[] { "Ace", "Bob" }, Names(ranking.rankGrid));
			// The player has no win recorded here, so its PvP total ranking stays 0 and its row is
			// marked not updated.
			Assert.Equal(0, User.instance.pvpTotalRanking);
			Assert.True(ranking.myPvPTotalRanking.isNotUpdated);
			Tab(ranking, 2);
			// Bob's raid total is 0 and he is left out; the player's 3000 ranks below Ace's 7000.
			Assert.Equal(new[] { "Ace" }, Names(ranking.rankGrid));
			Assert.Equal(2, User.instance.raidTotalRanking);
			Assert.Equal(3000, User.instance.raidTotalScore);

			// The PvP popup's week ranking, and the rival's uploaded deck from its row.
			UIPvPPopup pvp = PvPTests.OpenPvPPopup(ui);
			// Ace gets the deck the player just uploaded, so its details have a full deck to show.
			game.server.state.users["901"].pvpDeck = me.pvpDeck;
			pvp.SelectTab(pvp.tabBtns[1]);
			EngineHost.Run(1f);
			Assert.Equal(new[] { "Ace", "Bob" }, Names(pvp.rankingGrid));
			// Week ranking: Ace's 1200 above Bob's 900; again the player is unranked.
			Assert.True(pvp.myRanking.isNotUpdated);
			UIPvPRankingItem ace = pvp.rankingGrid.GetComponentsInChildren<UIPvPRankingItem>().First();
			ace.ShowDetails();
			Assert.True(EngineHost.RunUntil(() => pvp.rankingInfoPopup.isOpened && !UIManager.instance.isLoading, 20f));
			Assert.Equal("Ace", pvp.rankingInfoPopup.userName.text);
			// One deck cell is expected for each coin slot of a full board.
			Assert.Equal(Board.maxTotalUnitCoinCount, pvp.rankingInfoPopup.deckInfoView.transform.childCount);
		}
	}

	[Fact]
	public void ARankingOfThePlayerAloneOrOfNoOneIsShownAndAFailureCloses() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			// A single week win is enough for the player, alone on the server, to rank first.
			game.server.state.users[User.instance.userId].weekWin = 1;
			UIPvPPopup pvp = PvPTests.OpenPvPPopup(ui);
			pvp.SelectTab(pvp.tabBtns[1]);
			EngineHost.Run(1f);
			Assert.Empty(Names(pvp.rankingGrid));
			Assert.False(pvp.myRanking.isNotUpdated);
			Assert.Equal(1, User.instance.pvpWeekRanking);

			UIRankingPopup ranking = OpenRankings(ui);
			Assert.Empty(Names(ranking.rankGrid));
			Assert.True(ranking.myUserRanking.isNotUpdated);
			// With no rivals and no ranking of its own, the update time reads as a dash.
			Assert.EndsWith(": -", ranking.rankingUpdateDesc.text);

			game.server.Stop();
			Tab(ranking, 1);
			Assert.Equal(LocalizationManager.instance.GetText("ServerFailure"), LobbyLayout.LastMessage());
			ServerScreens.PressOK();
			// After the server stops, the tab's request fails, and pressing OK on the failure
			// message closes the whole popup.
			Assert.False(ranking.isOpened);
		}
	}
}
