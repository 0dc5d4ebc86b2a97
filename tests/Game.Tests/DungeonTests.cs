// The dungeon battles: piggy (UIPiggyInfo loads "Piggy"), weekly (UIDungeonStage loads
// "Weekly"), and the battle part of PvP ("PVPStage", result sent with setPvpEnd) and raid
// ("RaidStage", score sent with setRaidEnd); their lobby popups and server records are tested with
// the server jobs.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DungeonTests {
	static UIPiggyInfo PiggyPanel(MainUIManager lobby) {
		UIPiggyInfo panel = LobbyLayout.Screen<UIPiggyInfo>(lobby.transform);
		panel.monsterListView = LobbyLayout.Child<UIMonsterList>(panel.transform);
		panel.itemViews = new[] { LobbyLayout.Child<UIItemView>(panel.transform) };
		panel.gemStartBtn.AddComponent<UIButton>();
		foreach (GameObject view in panel.rewardViews)
			view.AddComponent<UIItemView>();
		lobby.piggyPanel = panel;
		lobby.OnSelectPiggy();
		return panel;
	}

	static StageWeeklyManager StartWeekly(MainUIManager lobby) {
		// The GAMEManager prefab's music.
		SoundManager.instance.soundList = new[] { new AudioClip { name = "StageBackground" }, new AudioClip { name = "WeekBackground" } };
		UIDungeonStage entry = LobbyLayout.Child<UIDungeonStage>(lobby.transform);
		entry.InitStage(1, DataManager.instance.GetStage("Stage1101"));
		entry.StartDungeon();
		StageWeeklyManager stage = StageScene.Open<StageWeeklyManager>();
		Assert.Equal("Weekly", SceneManager.GetActiveScene().name);
		Assert.Equal(1, StageScene.ClearOrder("Region1101"));
		Assert.True(EngineHost.RunUntil(() => stage.currState == StageState.Play, 10f));
		return stage;
	}

	static long Count(ItemType type, string key) {
		Item item = ItemManager.instance.GetItem(type, key);
		return item == null ? 0 : item.currCount;
	}

	[Fact]
	public void APiggyRunStartsFreeAndAtTimeOutGrantsItsThrownRewardsMergedOnce() {
		using (GameHarness game = GameHarness.Launch()) {
			PiggyPanel(LobbyLayout.Open()).StartPiggy();
			Assert.Equal(1, StageScene.ClearOrder("Region1001"));
			// The piggy's monsters drop the stage's rewards when they fall.
			StagePiggyManager stage = StageScene.Open<StagePiggyManager>(s => {
				StageScene.UnitPrefab<UIRewardUnit>("Unit201");
				StageScene.UnitPrefab<UIRewardUnit>("Unit202");
			});
			Assert.Equal("Piggy", SceneManager.GetActiveScene().name);
			Assert.Equal("Stage1001", stage.currStage.stageNo);
			Assert.True(EngineHost.RunUntil(() => stage.currState == StageState.Play, 10f));
			UIUnit[] monsters = null;
			Assert.True(EngineHost.RunUntil(() => (monsters = UnitManager.instance.GetUnitList(new[] { Team.Enemy }).ToArray()).Length == 2, 10f));
			foreach (UIUnit monster in monsters)
				StageScene.Kill(monster);
			Assert.True(EngineHost.RunUntil(() => stage.rewardList.Count(item => item.itemNo == "BlueGem") == 2, 5f));
			long thrown = stage.rewardList.Where(item => item.itemNo == "BlueGem").Sum(item => (long)item.currCount);
			long gems = User.instance.blueGem.value;

			// Time runs out: after the slow motion the run is a success, the drops merged and
			// granted once.
			Assert.True(EngineHost.RunUntil(() => stage.currState == StageState.Success, 200f, 0.1f));
			Assert.Equal(thrown, stage.rewardList.Single(item => item.itemNo == "BlueGem").currCount);
			Assert.Equal(gems + thrown, User.instance.blueGem.value);
			Assert.Equal(gems + thrown, DataManager.instance.GetUserInfo().blueGem.value);
			Assert.True(StageUIManager.realInstance.finishPanel.isOpened);
			stage.DefeatTeam(Team.Ally);
			Assert.Equal(gems + thrown, User.instance.blueGem.value);
		}
	}

	[Fact]
	public void PiggyRunsBeyondTheFreeOnesTakeKeysOrGemsAtADoublingPrice() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager lobby = LobbyLayout.Open();
			// Today's three free runs are taken.
			User.instance.SetClearStage("Region1001", 3);
			UIPiggyInfo panel = PiggyPanel(lobby);
			Assert.False(panel.startBtn.activeSelf);
			panel.StartPiggy();
			EngineHost.Step();
			Assert.Equal("Main", SceneManager.GetActiveScene().name);

			// Each start asks for the scene, which loads at the end of the frame: a key run takes
			// one key.
			long keys = Count(ItemType.DungeonKey, "None");
			panel.ConfirmPiggyByKey();
			StageScene.LastPopup().OnOK();
			Assert.Equal(keys - 1, Count(ItemType.DungeonKey, "None"));

			// The exact price in gems is enough: the gems go and the run starts; the next costs twice.
			Assert.Equal("10", panel.gemCost.text);
			User.instance.pinkGem.value = 10;
			panel.ConfirmPiggyByGem();
			StageScene.LastPopup().OnOK();
			Assert.Equal(0, User.instance.pinkGem.value);
			Assert.Equal(1, PlayerPrefs.GetInt("Region1001Init"));
			panel.InitDungeon();
			Assert.Equal("20", panel.gemCost.text);
			EngineHost.Step();
			Assert.Equal("Piggy", SceneManager.GetActiveScene().name);
		}
	}

	[Fact]
	public void AWeeklyDungeonStartsFreeAndFallsWithItsBossWithTheRewardsApplied() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager lobby = LobbyLayout.Open();
			// A weekly dungeon of fewer stages than the panel has stage rows leaves the last row as it is.
			UIWeeklyInfo weekly = LobbyLayout.Screen<UIWeeklyInfo>(lobby.transform);
			weekly.monsterListView = LobbyLayout.Child<UIMonsterList>(weekly.transform);
			foreach (GameObject view in weekly.rewardViews)
				view.AddComponent<UIItemView>();
			weekly.stagesInfo = Enumerable.Range(0, 4).Select(i => LobbyLayout.Child<UIDungeonStage>(weekly.transform)).ToArray();
			lobby.weeklyPanel = weekly;
			UIDungeonInfo info = LobbyLayout.Prefab<UIDungeonInfo>();
			info.dungeonNo = "Region1101";
			lobby.OnSelectWeekly(info);
			Assert.Equal("3" + LocalizationManager.instance.GetText("StageLevel"), weekly.stagesInfo[2].levelLabel.text);
			Assert.True(string.IsNullOrEmpty(weekly.stagesInfo[3].levelLabel.text));

			StageWeeklyManager stage = StartWeekly(lobby);
			Assert.Equal("Stage1101", GAMEManager.instance.currDungeon.stageNo);
			Assert.Equal("WeekBackground", SoundManager.instance.currBGSound);
			long elements = Count(ItemType.Element, "Fire");
			StageScene.Kill(StageScene.Boss(Team.Enemy));
			Assert.True(EngineHost.RunUntil(() => stage.currState == StageState.Success, 5f));
			Assert.All(stage.rewardList, item => Assert.True(item.isApplied));
			long won = stage.rewardList.Where(item => item.itemNo == "Item0201").Sum(item => (long)item.currCount);
			Assert.InRange(won, 1, 2);
			Assert.Equal(elements + won, Count(ItemType.Element, "Fire"));
			// The clear stores no progress: the day's count stays as the start left it.
			Assert.Equal(1, StageScene.ClearOrder("Region1101"));
		}
	}

	[Fact]
	public void AWeeklyDungeonThatTimesOutWithEnemiesLeftIsLostWithNoRewards() {
		using (GameHarness game = GameHarness.Launch()) {
			StageWeeklyManager stage = StartWeekly(LobbyLayout.Open());
			long elements = Count(ItemType.Element, "Fire");
			Assert.True(EngineHost.RunUntil(() => stage.currState == StageState.Failure, 200f, 0.1f));
			Assert.NotNull(UnitManager.instance.GetBossUnit(Team.Ally));
			Assert.NotEmpty(UnitManager.instance.GetUnitList(new[] { Team.Enemy }));
			Assert.Empty(stage.rewardList);
			Assert.Equal(elements, Count(ItemType.Element, "Fire"));
		}
	}

	/// <summary>
	/// The deck uploaded and an opponent matched (another player, whose deck holds other coins),
	/// then the match started as the PvP zone starts it, and its scene laid out.
	/// </summary>
	static StageSimulationManager StartPvP(GameHarness game, out GameServer.ServerState.PvpMatch match) {
		LobbyLayout.Open();
		Board rivalBoard = DataManager.instance.CreateBoard("Board00");
		rivalBoard.InitDeck(new[] { DataManager.instance.GetCoin("Coin0003"), DataManager.instance.GetCoin("Coin0004"), new Coin(), new Coin(), new Coin() });
		PvPTests.Rival(game, JsonTransfer.GetJsonDeckData(rivalBoard));
		PvPInfo info = PvPManager.instance.GetPvPInfo();
		ServerScreens.WaitReply(done => NetworkManager.instance.UpdateMyDeck(() => NetworkManager.instance.MatchDeck(info, done)));
		PvPManager.instance.StartCurrentPvP();
		Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "PVPStage", 20f));
		match = game.server.state.pvpMatches.Single();
		StageSimulationManager stage = StageScene.Open<StageSimulationManager>(s => {
			s.userInfos = new UIPvPUserInfo[2];
			for (int i = 0; i < 2; i++) {
				s.userInfos[i] = LobbyLayout.Child<UIPvPUserInfo>(s.transform);
				s.userInfos[i].deckInfoView = null;
			}
		});
		Assert.True(EngineHost.RunUntil(() => stage.currState == StageState.Play, 10f));
		Assert.Equal(info.opponentUser.nickName, stage.userInfos[1].userName.text);
		// The rival's board fields the rival's coins.
		Assert.Equal("Coin0003", BoardEnemyController.bInstance.enemyBoard.unitSlots[0].GetCoinInfo().coinNo);
		Assert.Equal("Coin0004", BoardEnemyController.bInstance.enemyBoard.unitSlots[1].GetCoinInfo().coinNo);
		return stage;
	}

	[Fact]
	public void APvPBattleFreezesBothBoardsManaAndItsWinReachesTheServer() {
		using (GameHarness game = GameHarness.Launch()) {
			GameServer.ServerState.PvpMatch match;
			StageSimulationManager stage = StartPvP(game, out match);
			// After the first frame cycle neither board makes mana.
			Assert.True(EngineHost.RunUntil(() => UIBoard.instance.disableManaGen, 40f));
			Assert.True(BoardEnemyController.bInstance.enemyBoard.disableManaGen);

			StageScene.Kill(StageScene.Boss(Team.Enemy));
			Assert.True(EngineHost.RunUntil(() => StageUIManager.realInstance.finishPanel.isOpened, 20f));
			Assert.Equal(StageState.Success, stage.currState);
			Assert.Equal("W", match.result);
			Assert.Equal(MainMenu.PvP, GAMEManager.instance.startTab);
		}
	}

	[Fact]
	public void APvPBattleThatTimesOutIsADraw() {
		using (GameHarness game = GameHarness.Launch()) {
			GameServer.ServerState.PvpMatch match;
			StageSimulationManager stage = StartPvP(game, out match);
			Assert.True(EngineHost.RunUntil(() => StageUIManager.realInstance.finishPanel.isOpened, 200f, 0.1f));
			Assert.Equal(StageState.Draw, stage.currState);
			Assert.Equal("D", match.result);
		}
	}

	/// <summary>
	/// A raid started from the lobby's raid popup and its scene laid out.
	/// </summary>
	static StageRaidManager StartRaid() {
		UIRaidPopup raid = LobbyLayout.Screen<UIRaidPopup>(LobbyLayout.Open().transform);
		raid.raidStage = DataManager.instance.GetStage("Stage2101");
		raid.StartRaid();
		Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "RaidStage", 20f));
		StageRaidManager stage = StageScene.Open<StageRaidManager>();
		Assert.True(EngineHost.RunUntil(() => stage.currState == StageState.Play, 10f));
		return stage;
	}

	[Fact]
	public void ARaidPlacesThePortalScoresTheBossDamageAndSendsTheScoreWhenGivenUp() {
		using (GameHarness game = GameHarness.Launch()) {
			StageRaidManager stage = StartRaid();
			Assert.Equal(1, StageScene.ClearOrder("Region2100"));
			GameServer.ServerState.RaidRun run = game.server.state.raidRuns.Single();

			// Time waits until the player puts the portal on the map; its row is always the middle.
			Assert.True(UIBattleMap.instance.enableSelection);
			Assert.Equal(0f, Time.timeScale);
			UIBattleMap.instance.OnSelection(new Location(10, 2));
			UIUnit portal = UnitManager.instance.GetBossUnit(Team.Ally);
			Assert.Equal(new Location(10, 1), portal.currLocation);
			Assert.Equal("30", stage.relocateLabel.text);
			Assert.True(EngineHost.RunUntil(() => Time.timeScale == 1f, 5f));

			// The boss's damage is the score, an arm's too. A broken arm shows on the boss's skin after
			// its damaged wait; at a first life's worth of body damage the boss casts its rage, comes
			// back at level 2 with both arms, and its breath goes on.
			UIMultiBossUnit boss = (UIMultiBossUnit)StageScene.Boss(Team.Enemy);
			UIMagic breath = boss.activedMagics[1];
			Assert.Equal(new[] { "Unit319", "Unit319" }, boss.subUnits.Select(a => a.unitInfo.no));
			string errors = GameHarness.Logged(() => {
				boss.SetDamage(null, 500, ElementType.None, 0f, false);
				Assert.Equal(500, User.instance.raidLastScore);
				Assert.Equal("500", stage.scoreLabel.text);
				StageScene.Kill(boss.subUnits[0]);
				Assert.Equal(UnitState.Damaged, boss.state);
				Assert.True(EngineHost.RunUntil(() => boss.skinSuffix == "2", 5f));
				Assert.Equal(1000, User.instance.raidLastScore);
				boss.SetDamage(null, 1500, ElementType.None, 0f, false);
				Assert.Equal(1, boss.currPhaseNo);
				Assert.True(EngineHost.RunUntil(() => boss.level == 2, 20f));
				Assert.All(boss.subUnits, a => Assert.Equal(2, a.level));
				Assert.NotEqual(UnitState.Dead, boss.subUnits[0].state);
				Assert.Equal("0", boss.skinSuffix);
				EngineHost.Run(6f);
				float cast = breath.startWaitTime;
				Assert.True(EngineHost.RunUntil(() => breath.startWaitTime > cast, 15f));
			}, true);
			Assert.DoesNotContain("Exception", errors);
			// Giving up ends the raid as done, and the score is sent.
			stage.GiveUpStage();
			Assert.Equal(StageState.Success, stage.currState);
			Assert.True(EngineHost.RunUntil(() => StageUIManager.realInstance.finishPanel.isOpened, 20f));
			Assert.Equal(2500, run.score);
			Assert.Equal(2500, game.server.state.users[User.instance.userId].raidWeekScore);

			// A new raid given up before the boss is hit scores 0.
			SceneManager.LoadScene("Main");
			EngineHost.Step();
			stage = StartRaid();
			stage.GiveUpStage();
			Assert.True(EngineHost.RunUntil(() => StageUIManager.realInstance.finishPanel.isOpened, 20f));
			Assert.Equal(0, game.server.state.raidRuns[1].score);
		}
	}
}
