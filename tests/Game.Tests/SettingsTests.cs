// J29 settings (sound, chest alarm, zoom, review link, full reset) through UISetting's handlers, and
// J04 the in-stage auto-battle toggle through UIBoard, as their buttons call them.
using System;
using System.IO;
using System.Reflection;
using Assets.SimpleAndroidNotifications;
using Mono.Data.Sqlite;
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
		ui.prefLoading = Prefab("Loading");
		ui.prefAlert = MessagePrefab("Alert");
		ui.prefMsgPopup = MessagePrefab("Message");
		ui.prefOKPopup = MessagePrefab("OKPopup");
	}

	static GameObject Prefab(string name) {
		GameObject prefab = new GameObject(name);
		prefab.SetActive(false);
		return prefab;
	}

	static GameObject MessagePrefab(string name) {
		GameObject prefab = Prefab(name);
		UIMessagePopup popup = prefab.AddComponent<UIMessagePopup>();
		GameObject label = new GameObject("Label");
		label.transform.SetParent(prefab.transform);
		SetField(popup, "messageLabel", label.AddComponent<UILabel>());
		return prefab;
	}

	/// <summary>
	/// Sets a serialized private field, as a scene asset would.
	/// </summary>
	static void SetField(object target, string name, object value) {
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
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

	static string UserIdInDatabase() {
		SqliteDataReader reader = DbAccess.instance.ExecuteQuery("select UserId from TB_Local_UserInfo;");
		string userId = reader.Read() ? reader.GetValue(0).ToString() : null;
		DbAccess.instance.CloseSqlConnection(false);
		return userId;
	}

	[Fact]
	public void SettingsAreKeptAndTheFullResetRebuildsTheDatabase() {
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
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

				TextWriter console = Console.Out;
				StringWriter log = new StringWriter();
				Console.SetOut(log);
				try {
					setting.GoToReviewLink();
				}
				finally {
					Console.SetOut(console);
				}
				Assert.Contains("market://details?id=" + Application.identifier, log.ToString());
			}

			// The next run reads them back; then the full reset wipes them and rebuilds the database.
			using (GameHarness game = GameHarness.Launch(true, dir)) {
				Assert.True(SoundManager.instance.effectMute);
				Assert.True(SoundManager.instance.bgMute);
				Assert.Equal(2f, GAMEManager.instance.screenZoom);
				Assert.False(string.IsNullOrEmpty(UserIdInDatabase()));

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
				Assert.Equal(string.Empty, UserIdInDatabase());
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

	static UIBoard StageBoard() {
		GameObject go = new GameObject("Board");
		UIBoard board = go.AddComponent<UIBoard>();
		board.currBoard = Board.currBoard;
		board.autoToggle = go.AddComponent<UIToggle>();
		board.autoLocker = new GameObject("AutoLocker");
		board.manaBar = new GameObject("ManaBar").AddComponent<UIGaugeBar>();
		board.unitSlots = new UICoinSlot[Board.maxUnitCoinCount];
		for (int i = 0; i < board.unitSlots.Length; i++)
			board.unitSlots[i] = new GameObject("Slot").AddComponent<UIUnitCoinSlot>();
		board.magicSlots = new UICoinSlot[0];
		board.legendSlot = new GameObject("LegendSlot").AddComponent<UIUnitCoinSlot>();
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
