// The start: does the Unity player's part. Commands, one a line: tap PATH, send Component.Method [arg], key NAME,
// steer X, wait SECONDS, show, quit.
using System;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Boot.Start();
            Console.Write(Boot.Screen());

            string line;
            while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                try
                {
                    Console.Write(Boot.Command(line));
                }
                catch (Exception e)
                {
                    Console.WriteLine((e.InnerException ?? e).Message);
                }
            }

            Engine.Quit();
            // the game's network thread never ends by itself
            Environment.Exit(0);
        }
    }
}
