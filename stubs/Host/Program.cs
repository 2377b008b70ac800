// Stand-in for Unity's player: starts the game at the boot scene (or the named one) and runs the typed commands from standard input.
using System;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            GameHost.Start(args.Length > 0 ? args[0] : Scenes.Boot);
            string line;
            while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (!GameHost.Command(line)) break;
            }
            return 0;
        }
    }
}
