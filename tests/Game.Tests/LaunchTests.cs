// First launch and login, through GAMEManager as player/ starts it.
using System.IO;
using UnityEngine;
using Xunit;

public class LaunchTests {
	/// <summary>
	/// Returns null when TB_Local_UserInfo has no row.
	/// </summary>
	internal static string StoredUserId() {
		return GameHarness.Stored("select UserId from TB_Local_UserInfo;");
	}

	[Fact]
	public void FirstLaunchBuildsTheDatabaseAndRegistersTheUserAndTheSecondReusesIt() {
		// Both launches share this folder, so the second meets the same database and the same
		// server state kept in its "server" subfolder. The launch does not own a given folder, so
		// the finally block deletes it.
		string dir = GameHarness.TempDir();
		try {
			string userId;
			using (GameHarness game = GameHarness.Launch(true, dir)) {
				Assert.Equal(IntroState.Wait, GAMEManager.instance.introState);
				Assert.Equal(GAMEManager.dbVersion, User.instance.version);
				userId = StoredUserId();
				Assert.False(string.IsNullOrEmpty(userId));
				Assert.Equal(userId, User.instance.userId);
				// The first launch registered the new id with the server.
				Assert.True(game.server.state.users.ContainsKey(userId));
				Assert.True(User.instance.isLoaded);
				Assert.NotEmpty(GAMEManager.instance.regions);
				Assert.Equal(GAMEManager.instance.defaultStageNo, GAMEManager.instance.currStage.stageNo);
			}
			using (GameHarness game = GameHarness.Launch(true, dir)) {
				Assert.Equal(IntroState.Wait, GAMEManager.instance.introState);
				Assert.Equal(userId, User.instance.userId);
				// The second launch reused the stored id, so the server still holds only one user.
				Assert.Single(game.server.state.users);
				Assert.True(User.instance.isLoaded);
			}
		}
		finally {
			Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void CompareVersionIsNumericSegmentBySegment() {
		// Segments compare as numbers, so 50 beats 4 in "1.50" against "1.4". A missing segment
		// counts as "1.3" equal to "1.3.0", and an empty version is lower than any other.
		Assert.True(GAMEManager.CompareVersion("1.50", "1.4") > 0);
		Assert.True(GAMEManager.CompareVersion("1.4", "1.50") < 0);
		Assert.True(GAMEManager.CompareVersion("2.0", "1.99") > 0);
		Assert.Equal(0, GAMEManager.CompareVersion("1.3", "1.3.0"));
		Assert.True(GAMEManager.CompareVersion(string.Empty, "1.50") < 0);
	}

	[Fact]
	public void NewerServerVersionStopsTheLaunchBeforeTheDatabase() {
		// An app version of 1.40 against the server's 1.50 stops the intro. The empty user version
		// shows the database was never built, and no user was registered.
		using (GameHarness game = GameHarness.Launch(true, null, "1.40")) {
			Assert.Equal(IntroState.Stop, GAMEManager.instance.introState);
			Assert.Equal("1.50", GAMEManager.instance.serverVersion);
			Assert.True(string.IsNullOrEmpty(User.instance.version));
			Assert.Empty(game.server.state.users);
		}
	}

	[Fact]
	public void UnreachableServerLetsTheGameGoOnOffline() {
		// Without a server the game points at a closed loopback port. It still builds the database
		// and reaches Wait, but it registers no user and stores no id. serverEnabled stays true.
		using (GameHarness game = GameHarness.Launch(false)) {
			Assert.Equal(IntroState.Wait, GAMEManager.instance.introState);
			Assert.Equal(GAMEManager.dbVersion, User.instance.version);
			Assert.NotEmpty(GAMEManager.instance.regions);
			Assert.False(User.instance.isRegistered);
			Assert.True(User.instance.serverEnabled);
			Assert.True(string.IsNullOrEmpty(StoredUserId()));
		}
	}

	[Fact]
	public void BannedOrUnknownUserStopsAtTheIntro() {
		string dir = GameHarness.TempDir();
		try {
			using (GameHarness game = GameHarness.Launch(true, dir)) {
				// The server now disables the known user, and OnInit(true) runs the login again;
				// the intro is expected to stop within 30 seconds.
				game.server.state.users[User.instance.userId].enable = "N";
				GAMEManager.instance.OnInit(true);
				EngineHost.RunUntil(() => GAMEManager.instance.introState == IntroState.Stop, 30f);
				Assert.Equal(IntroState.Stop, GAMEManager.instance.introState);
				Assert.False(User.instance.serverEnabled);
				Assert.Equal(LocalizationManager.instance.GetText("BannedUser"), NetworkManager.instance.errorMessage);
			}

			// The server forgot the user (a new server data folder); the device still has its id.
			Directory.Delete(Path.Combine(dir, "server"), true);
			// The device still sends its stored id, the server answers that it does not know the
			// user, and nothing gets registered.
			using (GameHarness game = GameHarness.Launch(true, dir)) {
				Assert.Equal(IntroState.Stop, GAMEManager.instance.introState);
				Assert.False(User.instance.serverEnabled);
				Assert.Equal(LocalizationManager.instance.GetText("UnregisteredUser"), NetworkManager.instance.errorMessage);
				Assert.Empty(game.server.state.users);
			}
		}
		finally {
			Directory.Delete(dir, true);
		}
	}
}
