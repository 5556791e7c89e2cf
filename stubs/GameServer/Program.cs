// Stand-in for the game's server, as a process: `dotnet run --project stubs/GameServer -- [port]`
// (or the port in GAME_SERVER_PORT; 8642 if neither). Point http_proxy at it and the scripts'
// requests reach it with their URLs unchanged.
using System;
using System.Threading;

namespace GameServerStandIn
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string strPort = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			int nPort = string.IsNullOrEmpty(strPort) ? 8642 : int.Parse(strPort);
			GameServer server = new GameServer();
			server.m_bEchoLog = true;
			string strUrl = server.Start(nPort);
			Console.WriteLine("Game server stand-in on " + strUrl + " (use it as http_proxy); Ctrl+C ends it.");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
