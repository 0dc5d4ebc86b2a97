// The start of the headless game: it plays the Unity player's part and no more. It sets the data
// folder and the app version, points NetworkManager at the game server, creates the scene's base
// UIManager and the GAMEManager, and runs frames until the game quits or the given time is over.
// Usage: player [--server URL] [--data DIR] [--seconds N]
//        (fallbacks: env GAME_SERVER, GAME_DATA; defaults http://127.0.0.1:7777/, ./data, 60)
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program {
	public static void Main(string[] args) {
		string server = Environment.GetEnvironmentVariable("GAME_SERVER");
		string data = Environment.GetEnvironmentVariable("GAME_DATA");
		float seconds = 60f;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			switch (args[i]) {
			case "--server": server = args[i + 1]; break;
			case "--data": data = args[i + 1]; break;
			case "--seconds": seconds = float.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
			}
		}
		if (string.IsNullOrEmpty(server)) server = "http://127.0.0.1:7777/";
		if (string.IsNullOrEmpty(data)) data = "data";
		if (!server.EndsWith("/")) server += "/";

		EngineHost.Configure(Path.GetFullPath(data), "1.50");
		NetworkManager.serverAddr = server;
		new GameObject("UIManager").AddComponent<UIManager>();
		new GameObject("GAMEManager").AddComponent<GAMEManager>();
		EngineHost.RunUntil(() => EngineHost.quitRequested, seconds);
	}
}
