// PvP from the lobby's PvP popup: deck uploaded (setPvpDeck), record read (getUserPvpInfo),
// opponent matched (getPvpOpponent), match started (setPvpStart, then the "PVPStage" scene) and
// ended as the PvP stage ends it (PvPManager.FinishCurrentPvP, setPvpEnd).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PvPTests {
	// A full deck on the current board, as the player would have placed it.
	internal static void FillDeck() {
		CoinManager.instance.ReplaceCoin(null, 2, DataManager.instance.GetCoin("Coin0003"));
		CoinManager.instance.ReplaceCoin(null, 3, DataManager.instance.GetCoin("Coin0004"));
		CoinManager.instance.ReplaceCoin(null, 4, DataManager.instance.GetCoin("Coin0031"));
	}

	static UIPvPUserInfo UserView(Component parent, int level) {
		UIPvPUserInfo view = ServerScreens.Window<UIPvPUserInfo>(parent, level);
		view.prefEmptyCoin = ServerScreens.DeckCell();
		return view;
	}

	// The PvP popup with its tabs, match popup and user views, as the lobby holds it.
	internal static UIPvPPopup PvPPopup(MainUIManager ui) {
		UIPvPPopup pvp = ServerScreens.Window<UIPvPPopup>(ui);
		pvp.tabViews = new UIBase[] { ServerScreens.Window<UIBase>(pvp, 3), ServerScreens.Window<UIBase>(pvp, 3), ServerScreens.Window<UIBase>(pvp, 3) };
		pvp.userView = UserView(pvp, 4);
		pvp.rankingInfoPopup = UserView(pvp, 4);
		pvp.rankingGrid = LobbyLayout.Grid(pvp.tabViews[1].transform);
		pvp.rankingScrollView = pvp.rankingGrid.transform.parent.GetComponent<UIScrollView>();
		pvp.myRanking = LobbyLayout.Child<UIPvPRankingItem>(pvp.transform);
		pvp.prefRankingItem = LobbyLayout.Prefab<UIPvPRankingItem>().gameObject;
		pvp.pvpZone = ServerScreens.Window<UIPvPZone>(pvp, 3);
		pvp.pvpZone.pvpMainView = pvp;
		pvp.pvpZone.myUserView = UserView(pvp.pvpZone, 4);
		pvp.pvpZone.opponentUserView = UserView(pvp.pvpZone, 4);
		ui.pvpPanel = pvp;
		return pvp;
	}

	// The PvP popup opened by a player who may play (renamed once, a full deck); waits for the
	// server's reply.
	internal static UIPvPPopup OpenPvPPopup(MainUIManager ui) {
		UIPvPPopup pvp = PvPPopup(ui);
		User.instance.renameCount = 1;
		FillDeck();
		ui.OpenPvPPopup();
		ServerScreens.WaitLoading();
		return pvp;
	}

	// Another player who uploaded a deck.
	internal static GameServer.ServerState.User Rival(GameHarness game, string deck) {
		GameServer.ServerState.User rival = new GameServer.ServerState.User {
			userid = "900", nickname = "Rival", pvpDeck = deck, boardPower = 10
		};
		game.server.state.users[rival.userid] = rival;
		return rival;
	}

	[Fact]
	public void ADeckIsUploadedMatchedPlayedAndTheWinScored() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			UIPvPPopup pvp = OpenPvPPopup(ui);
			GameServer.ServerState.User me = game.server.state.users[User.instance.userId];
			Assert.Equal(JsonTransfer.GetJsonDeckData(Board.currBoard), me.pvpDeck);
			Assert.Equal(Board.currBoard.GetBattleScore(), me.boardPower);
			Assert.Equal(1000, User.instance.pvpWeekScore);
			Assert.Equal(me.weekScore + LocalizationManager.instance.GetText("Point"), pvp.weeklyPoint.text);

			GameServer.ServerState.User rival = Rival(game, me.pvpDeck);
			PvPInfo info = PvPManager.instance.GetPvPInfo();
			int coins = info.currPvPCoinCount;
			pvp.EnterPvPZone();
			ServerScreens.WaitLoading();
			Assert.Equal(coins - 1, info.currPvPCoinCount);
			Assert.True(info.isUsing);
			Assert.Equal("Rival", pvp.pvpZone.opponentUserView.userName.text);
			Assert.Equal(rival.userid, DataManager.instance.GetPvPInfo().opponentUserId);
			Assert.Equal(Board.currBoard.unitDeck[4].coinNo, info.opponentUser.pvpBoard.unitDeck[4].coinNo);

			pvp.pvpZone.Rematch();
			ServerScreens.WaitLoading();
			Assert.Equal(info.maxChangeCount - 1, info.currChangeCount);

			pvp.pvpZone.StartPvP();
			Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "PVPStage", 20f));
			GameServer.ServerState.PvpMatch match = game.server.state.pvpMatches.Find(m => m.keyid.ToString() == info.keyId);
			Assert.Equal(rival.userid, match.opponentid);
			Assert.Equal("Stage2001", PvPManager.instance.currStage.stageNo);

			// The PvP stage won: the server scores it from the stored week scores (Elo, K 32).
			ServerScreens.WaitReply(done => PvPManager.instance.FinishCurrentPvP(StageState.Success, done));
			Assert.Equal("W", match.result);
			Assert.Equal(1016, me.weekScore);
			Assert.Equal(1016, User.instance.pvpWeekScore);
			Assert.Equal(16, info.lastDiffScore);
			Assert.Equal(1, me.weekWin);
			Assert.Equal(1, DataManager.instance.GetPvPInfo().currWinCount);
			Assert.True(info.isUsing);
		}
	}

	[Fact]
	public void TheGatesCoinsRematchesAndTheSessionHoldTheirLimits() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			UIPvPPopup pvp = PvPPopup(ui);

			ui.OpenPvPPopup();
			Assert.Equal(LocalizationManager.instance.GetText("NeedRenaming"), LobbyLayout.LastMessage());
			User.instance.renameCount = 1;
			ui.OpenPvPPopup();
			Assert.Equal(LocalizationManager.instance.GetText("NeedLocateAllCoin"), LobbyLayout.LastMessage());
			Assert.False(pvp.isOpened);

			// No one else has a deck: the player meets a copy of its own.
			FillDeck();
			ui.OpenPvPPopup();
			ServerScreens.WaitLoading();
			PvPInfo info = PvPManager.instance.GetPvPInfo();
			info.currPvPCoinCount = 1;
			pvp.EnterPvPZone();
			ServerScreens.WaitLoading();
			Assert.Equal("G" + User.instance.userId, info.opponentUser.userId);
			info.currChangeCount = 0;
			pvp.pvpZone.Rematch();
			Assert.Equal(LocalizationManager.instance.GetText("NotEnoughChange"), LobbyLayout.LastMessage());

			// A loss ends the session; with no coin left there is no new one.
			ServerScreens.WaitReply(done => NetworkManager.instance.StartPvP(info, done));
			PvPManager.instance.FinishCurrentPvP(StageState.Failure);
			Assert.True(EngineHost.RunUntil(() => User.instance.pvpWeekScore != 1000, 20f));
			Assert.Equal(984, User.instance.pvpWeekScore);
			Assert.False(info.isUsing);
			Assert.Equal(1, User.instance.pvpWeekLose);
			pvp.EnterPvPZone();
			Assert.Equal(LocalizationManager.instance.GetText("NeedPvPCoin"), LobbyLayout.LastMessage());

			// A new day gives the coins back.
			info.initDate = DateTime.Today.AddDays(-1);
			info.UpdatePvPCoin();
			Assert.Equal(info.maxPvPCoinCount, DataManager.instance.GetPvPInfo().currPvPCoinCount);
		}
	}

	[Fact]
	public void FiveWinsCloseTheSessionAndAFinishedMatchCannotBeScoredAgain() {
		using (GameHarness game = GameHarness.Launch()) {
			FillDeck();
			PvPInfo info = PvPManager.instance.GetPvPInfo();
			ServerScreens.WaitReply(done => NetworkManager.instance.UpdateMyDeck(done));
			Rival(game, game.server.state.users[User.instance.userId].pvpDeck);
			ServerScreens.WaitReply(done => NetworkManager.instance.MatchDeck(info, done));
			ServerScreens.WaitReply(done => NetworkManager.instance.StartPvP(info, done));

			info.UsePvPCoin(1);
			for (int i = 0; i < PvPInfo.maxWinCount; i++) {
				Assert.True(info.isUsing);
				PvPManager.instance.FinishCurrentPvP(StageState.Success);
			}
			Assert.False(info.isUsing);
			Assert.Equal(0, info.currWinCount);

			// Only the first of the five reached a started match; the others are refused.
			EngineHost.Run(2f);
			Assert.Equal(1016, game.server.state.users[User.instance.userId].weekScore);
			Assert.Equal(1, game.server.state.users[User.instance.userId].weekWin);
		}
	}
}
