// Settings (sound, chest alarm, zoom, review link, full reset) through UISetting's handlers, and
// the in-stage auto-battle toggle through UIBoard, as their buttons call them.
using System.IO;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using Xunit;

public class SettingsTests {
	/// <summary>
	/// What the scene's UI root holds for popups: the panel they open under, the loading prefab and
	/// the message popup prefabs (each with its message label).
	/// </summary>
	internal static void GivePopups() {
		UIManager ui = UIManager.instance;
		ui.popupPanel = new GameObject("PopupPanel").transform;
		ui.prefLoading = LobbyLayout.Prefab<UIWidget>().gameObject;
		ui.prefAlert = ui.prefMsgPopup = ui.prefOKPopup = LobbyLayout.Prefab<UIMessagePopup>().gameObject;
	}

	/// <summary>
	/// The texts of the message popups open under the popup panel.
	/// </summary>
	internal static string OpenMessages() {
		string texts = string.Empty;
		foreach (UILabel label in UIManager.instance.popupPanel.GetComponentsInChildren<UILabel>())
			texts += label.text + "\n";
		return texts;
	}

	/// <summary>
	/// The settings popup with its labels, as a scene holds it.
	/// </summary>
	static UISetting SettingPopup() {
		return LobbyLayout.Child<UISetting>(null);
	}

	[Fact]
	public void SettingsAreKeptAndTheFullResetRebuildsTheDatabase() {
		string dir = GameHarness.TempDir();
		try {
			using (GameHarness game = GameHarness.Launch(true, dir)) {
				UISetting setting = SettingPopup();
				setting.ToggleEffectSound();
				setting.ToggleBGSound();
				setting.ToggleScreenMode();
				Assert.Equal(0f, PlayerPrefs.GetFloat("EffectVolume", -1f));
				Assert.Equal(0f, PlayerPrefs.GetFloat("BGVolume", -1f));
				Assert.Equal(0f, SoundManager.instance.bgAudio.volume);
				Assert.Equal(2f, GAMEManager.instance.screenZoom);
				Assert.Equal("Off", setting.effectSound.text);
				Assert.Equal("Off", setting.bgSound.text);
				Assert.Equal("On", setting.screenMode.text);

				Assert.Contains("market://details?id=" + Application.identifier, GameHarness.Logged(setting.GoToReviewLink));
			}

			// The next run reads them back; then the full reset wipes them and rebuilds the database.
			using (GameHarness game = GameHarness.Launch(true, dir)) {
				Assert.True(SoundManager.instance.effectMute);
				Assert.True(SoundManager.instance.bgMute);
				Assert.Equal(2f, GAMEManager.instance.screenZoom);
				Assert.False(string.IsNullOrEmpty(LaunchTests.StoredUserId()));

				// Opened from the lobby, the popup shows them.
				MainUIManager ui = LobbyLayout.Open();
				ui.settingPanel = LobbyLayout.Screen<UISetting>(ui.transform);
				ui.introUI = LobbyLayout.Screen<UIIntro>(ui.transform);
				ui.OpenSettingPopup();
				UISetting setting = ui.settingPanel;
				Assert.Equal(new[] { "Off", "Off", "On", "On", User.instance.userId },
					new[] { setting.effectSound.text, setting.bgSound.text, setting.chestAlarm.text, setting.screenMode.text, setting.userId.text });
				setting.ToggleEffectSound();
				Assert.Equal(SoundManager.defaultEffectVolume, PlayerPrefs.GetFloat("EffectVolume", -1f));
				setting.ToggleScreenMode();
				Assert.Equal(1f, GAMEManager.instance.screenZoom);
				setting.ToggleBGSound();
				setting.ToggleScreenMode();

				setting.InitDataAll();
				Assert.True(UIManager.instance.isLoading);
				Assert.True(EngineHost.RunUntil(() => EngineHost.quitRequested, 60f));
				Assert.False(PlayerPrefs.HasKey("BGVolume"));
				Assert.False(PlayerPrefs.HasKey("ScreenZoom"));
				Assert.Equal(string.Empty, LaunchTests.StoredUserId());
				Assert.Equal(GAMEManager.dbVersion, User.instance.version);
			}
		}
		finally {
			Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void ChestAlarmOffCancelsEveryAlertAndOnSchedulesTheOwnedChestsAgain() {
		using (GameHarness game = GameHarness.Launch()) {
			NotificationManager.CancelAll();
			UISetting setting = SettingPopup();
			Chest chest = DataManager.instance.GetChest("ChestFire2");
			Assert.True(ItemManager.instance.AddChest(chest));
			Assert.Single(NotificationManager.Scheduled);

			setting.ToggleChestAlarm();
			Assert.Equal("Off", setting.chestAlarm.text);
			Assert.Equal(0, PlayerPrefs.GetInt("ChestNotice", 1));
			Assert.Empty(NotificationManager.Scheduled);
			// Off: a chest received now schedules nothing.
			Assert.True(ItemManager.instance.AddChest(DataManager.instance.GetChest("ChestIce1")));
			Assert.Empty(NotificationManager.Scheduled);

			// On again: both closed chests are scheduled; the chest of the first slot is already open.
			setting.ToggleChestAlarm();
			Assert.Equal("On", setting.chestAlarm.text);
			Assert.Equal(1, PlayerPrefs.GetInt("ChestNotice", 0));
			Assert.Equal(2, NotificationManager.Scheduled.Count);
			Assert.DoesNotContain(NotificationManager.Scheduled, n => n.Id == 1);
		}
	}

	/// <summary>
	/// A stage's board, as the stage scene makes it from the board prefab.
	/// </summary>
	static UIBoard StageBoard() {
		UIBoard board = UnityEngine.Object.Instantiate(StageScene.Board("Board00"));
		board.currBoard = Board.currBoard;
		return board;
	}

	[Fact]
	public void AutoBattleIsLockedBeforeTheSecondStageAndThenKeptInPlayerPrefs() {
		using (GameHarness game = GameHarness.Launch()) {
			GivePopups();
			StageManager stage = new GameObject("Stage").AddComponent<StageNormalManager>();
			stage.enemyCtrlr = stage.gameObject.AddComponent<EnemyController>();
			UIBoard board = StageBoard();
			board.StartBoard();

			// Locked: no stage cleared yet.
			board.SetAutoCoin(true);
			Assert.False(PlayerPrefs.HasKey("AutoBoard"));
			Assert.False(board.autoToggle.value);
			Assert.Contains(LocalizationManager.instance.GetText("AutoLockMsg"), OpenMessages());

			User.instance.SetClearStage("Region0101", 2);
			board.SetAutoCoin(true);
			Assert.Equal(1, PlayerPrefs.GetInt("AutoBoard", 0));
			Assert.False(board.autoLocker.activeSelf);
			// With the deck emptied, auto play finds no coin tick after tick and goes on.
			CoinManager.instance.ReplaceCoin(null, 0, null);
			CoinManager.instance.ReplaceCoin(null, 1, null);
			UIBoard empty = StageBoard();
			empty.StartBoard();
			empty.AutoUseCoin();
			empty.AutoUseCoin();
			// The next stage's board starts in auto; turned off there, it stays off.
			UIBoard next = StageBoard();
			next.StartBoard();
			Assert.True(next.autoUseCoin);
			next.SetAutoCoin(false);
			Assert.Equal(0, PlayerPrefs.GetInt("AutoBoard", 1));
			Assert.False(StageBoard().autoUseCoin);
		}
	}
}
