// The program's start for the tests, as player/ does it: a data folder, the stand-in game server
// on loopback, the scene's base UIManager and the GAMEManager, frames run until the launch waits at
// the intro (or stopped there).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Mono.Data.Sqlite;
using UnityEngine;

public sealed class GameHarness : IDisposable {
	public string dataDir { get; private set; }
	public GameServer.Server server { get; private set; }
	private bool ownsDataDir;

	/// <summary>
	/// A fresh temp data folder unless one is given; the server keeps its state in its "server"
	/// subfolder, so a second launch on the same folder meets the same server user. Without a
	/// server the game points at a closed loopback port.
	/// </summary>
	public static GameHarness Launch(bool withServer = true, string dataDir = null) {
		return Launch(withServer, dataDir, "1.50");
	}

	internal static GameHarness Launch(bool withServer, string dataDir, string appVersion) {
		GameHarness harness = new GameHarness();
		harness.ownsDataDir = dataDir == null;
		harness.dataDir = dataDir ?? TempDir();
		Directory.CreateDirectory(harness.dataDir);

		// A new run of the program: the engine, the database connection and the user's statics
		// start over.
		EngineHost.Reset();
		DbAccess.instance.CloseSqlConnection(true);
		User.hasInitialData = false;
		User.isInit = false;
		EngineHost.Configure(harness.dataDir, appVersion);

		if (withServer) {
			harness.server = new GameServer.Server(Path.Combine(harness.dataDir, "server"));
			harness.server.Start();
			NetworkManager.serverAddr = harness.server.url;
		}
		else {
			NetworkManager.serverAddr = "http://127.0.0.1:" + ClosedPort() + "/";
		}

		new GameObject("UIManager").AddComponent<UIManager>();
		new GameObject("GAMEManager").AddComponent<GAMEManager>();
		EngineHost.RunUntil(() => GAMEManager.instance.introState == IntroState.Wait ||
			GAMEManager.instance.introState == IntroState.Stop, 120f);
		return harness;
	}

	/// <summary>
	/// A new data folder's path, for launches that share one (the caller deletes it).
	/// </summary>
	public static string TempDir() {
		return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	}

	/// <summary>
	/// The first columns of the first row the query reads back from the game's database, as text
	/// (null if no row); values bind to @0, @1, …
	/// </summary>
	public static string[] StoredRow(int columns, string sql, params object[] values) {
		SqliteDataReader reader = DbAccess.instance.ExecuteQuery(sql, values);
		string[] row = null;
		if (reader.Read()) {
			row = new string[columns];
			for (int i = 0; i < columns; i++)
				row[i] = reader.GetValue(i).ToString();
		}
		DbAccess.instance.CloseSqlConnection(false);
		return row;
	}

	/// <summary>
	/// The first column of StoredRow (null if no row).
	/// </summary>
	public static string Stored(string sql, params object[] values) {
		string[] row = StoredRow(1, sql, values);
		return row == null ? null : row[0];
	}

	/// <summary>
	/// How many of the item the database holds, as the game reads its stored items.
	/// </summary>
	public static int StoredCount(string itemNo) {
		return DataManager.instance.GetStoredItemsAll().Find(i => i.itemNo == itemNo).currCount;
	}

	/// <summary>
	/// What the game writes to the console while the action runs (the engine stand-in prints
	/// Debug.Log and what it does for the device there; errors and exceptions go to the error stream).
	/// </summary>
	public static string Logged(Action action, bool errors = false) {
		TextWriter console = errors ? Console.Error : Console.Out;
		Action<TextWriter> redirect = errors ? Console.SetError : (Action<TextWriter>)Console.SetOut;
		StringWriter log = new StringWriter();
		redirect(log);
		try {
			action();
		}
		finally {
			redirect(console);
		}
		return log.ToString();
	}

	private static int ClosedPort() {
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	public void Dispose() {
		if (server != null)
			server.Stop();
		EngineHost.Reset();
		DbAccess.instance.CloseSqlConnection(true);
		if (ownsDataDir)
			Directory.Delete(dataDir, true);
	}
}
