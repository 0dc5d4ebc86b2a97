// The raid from the lobby's raid popup: raid info (getUserRaidInfo), start (setRaidStart, then
// GAMEManager.OnStartRaid loads the raid scene), end with the score as the raid stage sends it
// (setRaidEnd), the week ranking (getWeekRaidRanking) and another player's raid deck (getRaidDeck).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RaidTests {
	// The raid popup with its views, as the lobby holds it; opened, it waits for the raid info.
	static UIRaidPopup OpenRaid(MainUIManager ui) {
		UIRaidPopup raid = ServerScreens.Window<UIRaidPopup>(ui);
		raid.mainView = ServerScreens.Window<UIBase>(raid, 3);
		raid.rewardView = ServerScreens.Window<UIBase>(raid, 3);
		UIRaidRanking ranking = ServerScreens.Window<UIRaidRanking>(raid, 3);
		ranking.grid = LobbyLayout.Grid(ranking.transform);
		ranking.scrollView = ranking.grid.transform.parent.GetComponent<UIScrollView>();
		ranking.myRanking = LobbyLayout.Child<UIRaidRankingItem>(ranking.transform);
		ranking.prefRanking = LobbyLayout.Prefab<UIRaidRankingItem>().gameObject;
		raid.rankingView = ranking;
		raid.rankingInfoPopup = ServerScreens.Window<UIRaidUserInfo>(raid, 4);
		raid.rankingInfoPopup.prefEmptyCoin = ServerScreens.DeckCell();
		ui.raidPanel = raid;
		User.instance.renameCount = 1;
		ui.OpenRaidPopup();
		ServerScreens.WaitLoading();
		return raid;
	}

	static void RunRaid(int score) {
		User.instance.raidLastScore = score;
		ServerScreens.WaitReply(done => NetworkManager.instance.FinishRaid(User.instance, done));
	}

	[Fact]
	public void ARaidIsStartedScoredAndRankedAndTheRivalsDeckShown() {
		using (GameHarness game = GameHarness.Launch()) {
			GameServer.ServerState.User me = game.server.state.users[User.instance.userId];
			UIRaidPopup raid = OpenRaid(LobbyLayout.Open());
			string[] elements = { "wind", "earth", "ice", "fire" };
			Assert.Equal(elements[game.server.state.season % 4], PvPManager.instance.currRaidType.ToString().ToLower());
			Assert.Equal("Stage210" + (int)PvPManager.instance.currRaidType, raid.raidStage.stageNo);
			Assert.Equal("(3 / 3)", raid.trialCount.text);

			raid.StartRaid();
			Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == StageManager.raidSceneName, 20f));
			GameServer.ServerState.RaidRun run = game.server.state.raidRuns.Single();
			Assert.Equal(run.keyid.ToString(), PvPManager.instance.currRaidKeyID);
			Assert.Equal(JsonTransfer.GetJsonDeckData(Board.currBoard), me.raidDeck);
			Assert.Equal(raid.raidStage.stageNo, GAMEManager.instance.currDungeon.stageNo);
			Assert.Equal(1, DataManager.instance.GetUserInfo().regionClearStageOrder[PvPManager.raidRegion]);

			// The raid stage ends with the boss damage as its score.
			RunRaid(5000);
			Assert.Equal(5000, run.score);
			Assert.Equal(5000, me.raidWeekScore);

			// Back in the lobby: another player scored more this week and shows a deck.
			GameServer.ServerState.User rival = new GameServer.ServerState.User {
				userid = "900", nickname = "Rival", raidWeekScore = 9000, raidDeck = me.raidDeck
			};
			game.server.state.users[rival.userid] = rival;
			SceneManager.LoadScene("Main");
			EngineHost.Step();
			raid = OpenRaid(LobbyLayout.Open());
			Assert.Equal("5000", raid.raidWeekScore.text);
			Assert.Equal("(2 / 3)", raid.trialCount.text);
			raid.ShowRanking();
			Assert.True(EngineHost.RunUntil(() => raid.rankingView.isOpened, 20f));
			Assert.Equal(2, User.instance.raidWeekRanking);
			UIRaidRankingItem row = raid.rankingView.GetComponentsInChildren<UIRaidRankingItem>().Single(r => r.userName.text == "Rival");
			row.ShowDetails();
			Assert.True(EngineHost.RunUntil(() => raid.rankingInfoPopup.isOpened && !UIManager.instance.isLoading, 20f));
			Assert.Equal("Rival", raid.rankingInfoPopup.userName.text);
			Assert.Equal(Board.maxTotalUnitCoinCount, raid.rankingInfoPopup.deckInfoView.transform.childCount);
		}
	}

	[Fact]
	public void NoTriesLeftOrAnEndedRunOrAPastSeasonChangeNothing() {
		using (GameHarness game = GameHarness.Launch()) {
			GameServer.ServerState.User me = game.server.state.users[User.instance.userId];
			UIRaidPopup raid = OpenRaid(LobbyLayout.Open());
			PvPManager.instance.currRaidCount = PvPManager.instance.maxRaidCount;
			raid.StartRaid();
			Assert.Equal(LocalizationManager.instance.GetText("ExceedTrialCount"), LobbyLayout.LastMessage());
			Assert.Empty(game.server.state.raidRuns);

			ServerScreens.WaitReply(started => NetworkManager.instance.StartRaid(User.instance, started));
			RunRaid(100);

			// A run is scored once, and only in the season it started in.
			ServerScreens.WaitReply(failed => NetworkManager.instance.FinishRaid(User.instance, null, failed));
			ServerScreens.WaitReply(started => NetworkManager.instance.StartRaid(User.instance, started));
			game.server.state.raidRuns.Last().season--;
			ServerScreens.WaitReply(failed => NetworkManager.instance.FinishRaid(User.instance, null, failed));
			Assert.Equal(100, me.raidWeekScore);
		}
	}
}
