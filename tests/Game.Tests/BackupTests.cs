// Backup from the settings and restore from the intro's restore popup, through GAMEManager
// (setBackupUserInfo, getBackupUserInfo, setRestoreUserInfo).
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BackupTests {
	// A played game backed up from the settings, then again from the backup popup; returns the
	// restore number, the user's id and blue gems.
	static string BackUp(string dir, out string userId, out long blue) {
		using (GameHarness game = GameHarness.Launch(true, dir)) {
			MainUIManager ui = LobbyLayout.Open();
			ui.backupPanel = ServerScreens.Window<UIRestoreUserPopup>(ui);
			User.instance.nickName = "Saved";
			DataManager.instance.SetUserInfo(User.instance);
			blue = Money.blueGem.Add("Test", 1234);
			userId = User.instance.userId;

			UISetting setting = ServerScreens.Window<UISetting>(ui);
			setting.BackupData();
			Assert.True(EngineHost.RunUntil(() => ui.backupPanel.isOpened, 20f));
			GameServer.ServerState.Backup backup = game.server.state.backups.Single();
			Assert.Equal(userId, backup.userid);
			Assert.Equal(backup.restorenumber, ui.backupPanel.codeLabel.text);

			// Backed up again, the backup is replaced under the same number.
			backup.backupdata = "{}";
			ui.backupPanel.BackupData();
			Assert.True(EngineHost.RunUntil(() => !ui.backupPanel.isOpened, 20f));
			Assert.Equal(backup, game.server.state.backups.Single());
			Assert.Contains("\"UserId\":\"" + userId + "\"", backup.backupdata);
			ui.backupPanel.CopyCode();
			return Commons.clipBoard;
		}
	}

	// A new device (its own data folder) meeting the same server, at its intro's restore popup.
	static GameHarness NewDevice(string from, string dir, out UIRestoreUserPopup restore) {
		Directory.CreateDirectory(Path.Combine(dir, "server"));
		File.Copy(Path.Combine(from, "server", "state.json"), Path.Combine(dir, "server", "state.json"));
		GameHarness game = GameHarness.Launch(true, dir);
		MainUIManager ui = LobbyLayout.Open();
		ui.restorePanel = ServerScreens.Window<UIRestoreUserPopup>(ui);
		ui.OpenRestoreUserPopup(true);
		restore = ui.restorePanel;
		return game;
	}

	[Fact]
	public void ABackupRestoredOnANewDeviceBringsTheUserBackOnce() {
		string a = GameHarness.TempDir(), b = GameHarness.TempDir();
		try {
			string userId;
			long blue;
			string code = BackUp(a, out userId, out blue);

			UIRestoreUserPopup restore;
			using (GameHarness game = NewDevice(a, b, out restore)) {
				Assert.NotEqual(userId, LaunchTests.StoredUserId());
				restore.PasteCode();
				restore.RestoreData();
				Assert.True(EngineHost.RunUntil(() => !restore.isOpened, 60f));
				Assert.Equal(LocalizationManager.instance.GetText("FinishRestoreAndExit"), LobbyLayout.LastMessage());
				ServerScreens.PressOK();
				Assert.True(EngineHost.quitRequested);
			}

			// The next start is the saved user.
			using (GameHarness game = GameHarness.Launch(true, b)) {
				Assert.Equal(userId, User.instance.userId);
				Assert.Equal("Saved", User.instance.nickName);
				Assert.Equal(blue, Money.blueGem.value);
				Assert.NotNull(game.server.state.backups.Single(o => o.restorenumber == code).restoredAt);

				// The number is spent.
				MainUIManager ui = LobbyLayout.Open();
				ui.restorePanel = ServerScreens.Window<UIRestoreUserPopup>(ui);
				ui.OpenRestoreUserPopup(true);
				ui.restorePanel.codeLabel.text = code;
				ui.restorePanel.RestoreData();
				Assert.True(EngineHost.RunUntil(() => !ui.restorePanel.isOpened, 20f));
				Assert.Equal(LocalizationManager.instance.GetText("ServerFailure"), LobbyLayout.LastMessage());
			}
		}
		finally {
			Directory.Delete(a, true);
			Directory.Delete(b, true);
		}
	}

	[Fact]
	public void AWrongNumberOrABackupNewerThanTheDatabaseRestoresNothing() {
		string a = GameHarness.TempDir(), b = GameHarness.TempDir();
		try {
			string code = BackUp(a, out _, out _);
			UIRestoreUserPopup restore;
			using (GameHarness game = NewDevice(a, b, out restore)) {
				string deviceUser = LaunchTests.StoredUserId();

				restore.codeLabel.text = "WRONG123";
				restore.RestoreData();
				Assert.True(EngineHost.RunUntil(() => !restore.isOpened, 20f));
				Assert.Equal(LocalizationManager.instance.GetText("ServerFailure"), LobbyLayout.LastMessage());

				// A backup from a later build's database is refused and stays open on the server.
				GameServer.ServerState.Backup backup = game.server.state.backups.Single();
				backup.backupdata = backup.backupdata.Replace("\"DBVersion\":\"" + GAMEManager.dbVersion + "\"", "\"DBVersion\":\"9.0\"");
				MainUIManager.realInstance.OpenRestoreUserPopup(true);
				restore.codeLabel.text = code;
				restore.RestoreData();
				Assert.True(EngineHost.RunUntil(() => !restore.isOpened, 20f));
				Assert.Equal(LocalizationManager.instance.GetText("ServerFailure"), LobbyLayout.LastMessage());
				Assert.Equal(deviceUser, LaunchTests.StoredUserId());
				Assert.Null(backup.restoredAt);
			}
		}
		finally {
			Directory.Delete(a, true);
			Directory.Delete(b, true);
		}
	}
}
