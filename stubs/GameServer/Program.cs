// Stand-in of the game's HTTP server (not the real one): it answers the 26 services of the client's
// NetworkManager on 127.0.0.1 only, computing each reply from what it was sent and what it stored.
// Usage: GameServer [--port N] [--data DIR] [--version V]   (defaults 7777, ./server-data, 1.50)
// It prints its URL (what NetworkManager.serverAddr is set to) and runs until killed.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 7777;
			string data = "server-data", version = "1.50";
			for (int i = 0; i + 1 < args.Length; i += 2) {
				switch (args[i]) {
				case "--port": port = int.Parse(args[i + 1]); break;
				case "--data": data = args[i + 1]; break;
				case "--version": version = args[i + 1]; break;
				}
			}
			var server = new Server(data, version);
			server.Start(port);
			Console.WriteLine(server.url);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
