// A normal stage chosen in the lobby (MainUIManager.OnStart loads "Stage"), played, cleared
// and rewarded, then the finish panel's next stage and restart. Pause and resume through the
// settings popup, give up, leave the stage, quit the game.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StageTests {
	/// <summary>
	/// The lobby starts the stage; its scene is laid out and played until the first wave is in.
	/// </summary>
	static StageNormalManager Play(MainUIManager lobby, string stageNo) {
		// Today's draw of daily quests holds the stage and kill quests.
		QuestManager.instance.GetQuest("Quest0001").Renewal(QuestState.Active);
		QuestManager.instance.GetQuest("Quest0002").Renewal(QuestState.Active);
		lobby.OnStart(stageNo);
		StageNormalManager stage = StageScene.Open<StageNormalManager>();
		Assert.Equal("Stage", SceneManager.GetActiveScene().name);
		Assert.True(EngineHost.RunUntil(() => stage.currState == StageState.Play, 10f));
		Assert.True(EngineHost.RunUntil(() => TimeManager.instance.GetPassedTime("StagePlayTime") > 2.5f, 10f));
		return stage;
	}

	static List<UIUnit> Monsters() {
		return UnitManager.instance.GetUnitList(new[] { Team.Enemy }, -1, false).Where(u => !(u is UIBossUnit)).ToList();
	}

	[Fact]
	public void ANormalStageIsPlayedClearedAndRewardedOnce() {
		using (GameHarness game = GameHarness.Launch()) {
			StageNormalManager stage = Play(LobbyLayout.Open(), "Stage0001");
			// The two spawn rows at 2 s are one frame: both lanes' monsters came in together.
			Assert.Equal(new[] { "Unit201", "Unit203" }, Monsters().Select(u => u.unitInfo.no).OrderBy(n => n));
			// An ice pick landing on one monster explodes over its explode area, which takes in both lanes.
			Assert.True(EngineHost.RunUntil(() => Monsters().All(u => u.isTargettable), 10f));
			Dictionary<UIUnit, long> lives = Monsters().ToDictionary(u => u, u => u.currLife);
			UIIcePickProjectile pick = new GameObject("IcePick").AddComponent<UIIcePickProjectile>();
			pick.targetTeams = new[] { Team.Enemy };
			pick.attackDamage = 1;
			pick.explodeAreaType = AreaType.Square;
			pick.explodeAreaSize = new Vector2(9f, 2f);
			pick.startLocation = pick.targetLocation = lives.Keys.First().currLocation;
			EngineHost.Step();
			Assert.All(lives, pair => Assert.True(pair.Key.currLife < pair.Value));
			// A push on a monster stunned for longer ends at once, and the next push is taken.
			UIUnit monster = Monsters()[0];
			monster.AddCondition(UnitCondition.Stunned, 10f);
			Assert.True(monster.ForceMovement(new Location(1, 0), 0.5f));
			Assert.True(monster.ForceMovement(new Location(1, 0), 0.5f));
			// The stage boss comes at 20 s, with none of the raid boss's magic; its fall (a kill for
			// the quests) clears the stage.
			UIUnit boss = StageScene.Boss(Team.Enemy);
			Assert.DoesNotContain(boss.activedMagics, m => m is UIBalrogRage || m is UIBalrogBreath);
			long gems = User.instance.blueGem.value;
			StageScene.Kill(boss);
			Assert.True(EngineHost.RunUntil(() => stage.currState == StageState.Success, 5f));
			Assert.Equal(1, StageScene.ClearOrder("Region0101"));
			Assert.Equal(10, stage.totalExp);
			Assert.All(stage.rewardList, item => Assert.True(item.isApplied));
			long won = stage.rewardList.Where(item => item.itemNo == "BlueGem").Sum(item => (long)item.currCount);
			Assert.InRange(won, 5, 10);
			Assert.Equal(gems + won, User.instance.blueGem.value);
			Assert.Equal(gems + won, DataManager.instance.GetUserInfo().blueGem.value);
			Assert.Equal(1, QuestManager.instance.GetQuest("Quest0001").currClearedCount);
			Assert.Equal(1, QuestManager.instance.GetQuest("Quest0002").currClearedCount);
			UIFinishStage finish = StageUIManager.realInstance.finishPanel;
			Assert.True(finish.isOpened);
			Assert.True(finish.finishTitle[0].activeSelf);
			Assert.Equal(10, Board.currBoard.currExp);

			// A second finish grants nothing more.
			stage.DefeatTeam(Team.Enemy);
			Assert.Equal(gems + won, User.instance.blueGem.value);
			Assert.Equal(1, QuestManager.instance.GetQuest("Quest0001").currClearedCount);
		}
	}

	[Fact]
	public void TheNextStageChangesTheMapInTheSceneAndARestartWithNoChestSlotWaitsForOK() {
		using (GameHarness game = GameHarness.Launch()) {
			StageNormalManager stage = Play(LobbyLayout.Open(), "Stage0001");
			stage.DefeatTeam(Team.Enemy);
			UIFinishStage finish = StageUIManager.realInstance.finishPanel;
			finish.GoToNextStage();
			Assert.False(finish.isOpened);
			Assert.True(EngineHost.RunUntil(() => stage.currState == StageState.Play, 20f));
			Assert.Same(stage, StageManager.instance);
			Assert.Equal("Stage0002", GAMEManager.instance.currStage.stageNo);
			Assert.Equal("Stage0002", DataManager.instance.GetCurrentStage().stageNo);

			// Every chest slot taken: the restart asks first, and only OK reloads the scene.
			while (ItemManager.instance.GetEmptyChestSlot() != null)
				ItemManager.instance.AddChest(DataManager.instance.GetChest("ChestFire1"));
			stage.DefeatTeam(Team.Ally);
			finish.RestartStage();
			Assert.True(finish.isOpened);
			Assert.Equal(LocalizationManager.instance.GetText("NoChestSlot"), LobbyLayout.LastMessage());
			StageScene.LastPopup().OnOK();
			EngineHost.Step();
			Assert.Equal("Stage", SceneManager.GetActiveScene().name);
			Assert.Null(StageManager.instance);
			Assert.Equal("Stage0002", GAMEManager.instance.currStage.stageNo);
		}
	}

	[Fact]
	public void APausedStageStandsStillAndAGivenUpOneIsLeftUncleared() {
		using (GameHarness game = GameHarness.Launch()) {
			// An emptied deck: its mission asks for no bronze unit, and the first wave comes in.
			CoinManager.instance.ReplaceCoin(null, 0, null);
			CoinManager.instance.ReplaceCoin(null, 1, null);
			StageNormalManager stage = Play(LobbyLayout.Open(), "Stage0001");
			Assert.NotEmpty(Monsters());
			StageUIManager ui = StageUIManager.realInstance;

			// The back key in play opens the settings, which pause; closing the popup resumes.
			EngineHost.PressKey(KeyCode.Escape);
			EngineHost.Step();
			Assert.True(ui.settingPanel.isOpened);
			Assert.Equal(StageState.Pause, stage.currState);
			Assert.Equal(0f, Time.timeScale);
			float played = TimeManager.instance.GetPassedTime("StagePlayTime");
			EngineHost.Run(2f);
			Assert.Equal(played, TimeManager.instance.GetPassedTime("StagePlayTime"));
			ui.settingPanel.Close();
			Assert.Equal(StageState.Play, stage.currState);
			Assert.Equal(1f, Time.timeScale);
			EngineHost.Run(1f);
			Assert.True(TimeManager.instance.GetPassedTime("StagePlayTime") > played + 0.9f);

			// Give up from the settings popup: a failure, nothing cleared or granted.
			ui.OpenSettingPopup();
			long gems = User.instance.blueGem.value;
			stage.GiveUpStage();
			Assert.Equal(StageState.GiveUp, stage.currState);
			Assert.True(ui.finishPanel.isOpened);
			Assert.True(ui.finishPanel.finishTitle[1].activeSelf);
			Assert.Empty(stage.rewardList);
			Assert.Equal(gems, User.instance.blueGem.value);
			Assert.Equal(0, StageScene.ClearOrder("Region0101"));
			Assert.Equal(0, QuestManager.instance.GetQuest("Quest0001").currClearedCount);

			// Leave: back in the lobby with time running again.
			ui.finishPanel.ExitStage();
			EngineHost.Step();
			Assert.Equal("Main", SceneManager.GetActiveScene().name);
			Assert.Null(StageManager.instance);
			Assert.Equal(1f, Time.timeScale);
		}
	}

	[Fact]
	public void QuittingAsksFirst() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager lobby = LobbyLayout.Open();
			lobby.gameObject.AddComponent<InputEventHandler>();
			// The main menu is the open screen, and its back key asks to quit, as the scene sets it.
			lobby.mainUI.doQuit = true;
			UIManager.instance.PushUIStack(lobby.mainUI);
			// The question opens on the back key; cancel keeps the game, OK quits.
			EngineHost.PressKey(KeyCode.Escape);
			EngineHost.Step();
			Assert.Equal(LocalizationManager.instance.GetText("ExitGame"), LobbyLayout.LastMessage());
			StageScene.LastPopup().OnCancel();
			Assert.False(EngineHost.quitRequested);
			EngineHost.PressKey(KeyCode.Escape);
			EngineHost.Step();
			StageScene.LastPopup().OnOK();
			Assert.True(EngineHost.quitRequested);
		}
	}

	[Fact]
	public void TheIntroBattleIsBuiltAfterItsSceneAndLeavingItGoesOnWithTheStory() {
		using (GameHarness game = GameHarness.Launch()) {
			// The touch on the intro of a story not yet begun loads the tutorial stage.
			GAMEManager.instance.FinishIntro();
			StageTutorialManager tutorial = StageScene.Open<StageTutorialManager>(t => {
				t.firstScene = LobbyLayout.Screen<UIIntroScene>(t.transform);
				t.finalScene = LobbyLayout.Screen<UIScene>(t.transform);
				t.stageFader = LobbyLayout.Screen<UIPopupWindow>(t.transform);
				t.tutorialCoinIds = new[] { "Coin0001", "Coin0002", "Coin0003", "Coin0004", "Coin0031" };
				foreach (string unit in new[] { "Unit001", "Unit002", "Unit003", "Unit004" })
					StageScene.UnitPrefab<UIUnit>(unit);
				StageScene.UnitPrefab<UILegendUnit>("Unit031");
				StageScene.UnitPrefab<UILegendUnit>("Unit032");
			});
			Assert.Equal("TutorialStage", SceneManager.GetActiveScene().name);
			Assert.True(tutorial.firstScene.isOpened);

			// The pilot's talk and the fade close the scene; the battle is built with the
			// tutorial's own coins and a boss that holds back, then starts after the next talk.
			Assert.True(EngineHost.RunUntil(() => tutorial.currState == StageState.Play, 30f));
			Assert.False(tutorial.firstScene.isOpened);
			Assert.Equal("Stage0000", GAMEManager.instance.currStage.stageNo);
			Assert.Equal("Coin0003", (UIBoard.instance.unitSlots[2] as UIUnitCoinSlot).unitCoin.coinInfo.coinNo);
			Assert.False(UnitManager.instance.GetBossUnit(Team.Enemy).isAttackable);
			tutorial.DefeatTeam(Team.Ally);
			Assert.Equal(StageState.Play, tutorial.currState);
			// Untouched, the script's four taps fill the legend gauge for the legend unit it
			// places, and the battle goes on to its end.
			Assert.True(EngineHost.RunUntil(() => UIBoard.instance.legendSlot.isEmpty == false, 60f, 0.1f));
			Assert.True(EngineHost.RunUntil(() => tutorial.currState == StageState.Failure, 120f, 0.1f));

			// Giving up the intro battle quits the game (the stand-in keeps running the frames).
			tutorial.GiveUpStage();
			Assert.True(EngineHost.quitRequested);

			// Skipped: back to the player's deck and the default stage, and the story goes on.
			tutorial.OnSkip();
			EngineHost.Step();
			Assert.Equal("Main", SceneManager.GetActiveScene().name);
			Assert.Equal("Coin0002", CoinManager.instance.GetDeckUnitCoins(Board.currBoard)[1].coinNo);
			Assert.Equal(GAMEManager.instance.defaultStageNo, GAMEManager.instance.currStage.stageNo);
			Assert.Equal(StoryManager.startMainProcess, StoryManager.instance.storyProcess);
		}
	}
}
