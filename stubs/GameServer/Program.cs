// Stand-in for Road Smash's game server: a console program on 127.0.0.1 (filled in by the game-server issue).
using System;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Console.WriteLine("GameServer stand-in");
		}
	}
}
