// Starts the game-server stand-in: dotnet run --project stubs/Server [prefix] [code lifetime in seconds]
using System;
using System.Globalization;
using System.Threading;

namespace Server {
	public static class Program {
		public static void Main(string[] args) {
			string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";
			TimeSpan lifetime = TimeSpan.FromSeconds(args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 3600);
			GameServer server = new GameServer(prefix, lifetime);
			server.Start();
			Console.WriteLine("Game server stand-in on " + prefix + ", change codes live " + lifetime.TotalSeconds + " s");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
