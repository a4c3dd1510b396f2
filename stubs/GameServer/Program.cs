// Stand-in for Road Smash's game server: the console program; usage: GameServer [port] [--state FILE] [--news FILE]
using System;
using System.Threading;

namespace GameServer;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = 0;
        string stateFile = null;
        string newsFile = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--state" && i + 1 < args.Length) stateFile = args[++i];
            else if (args[i] == "--news" && i + 1 < args.Length) newsFile = args[++i];
            else int.TryParse(args[i], out port);
        }

        Server.Log = Console.WriteLine;
        port = Server.Start(port, stateFile, newsFile);
        Console.WriteLine("GameServer listening on http://127.0.0.1:" + port);

        Thread.Sleep(Timeout.Infinite);
    }
}
