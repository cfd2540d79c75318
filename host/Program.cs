// The start: reads the settings, starts the game through the host, then runs typed commands from standard input.
using System;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            EngineHost.Output = Console.WriteLine;
            GameHost.ReadEnvironment();
            GameHost.Start();
            Console.WriteLine("game started (server " + GameServer.Server.Url + "); type commands, 'help' lists them");
            string line;
            while (!GameHost.Quit && (line = Console.ReadLine()) != null)
            {
                string r = GameHost.Run(line);
                if (r.Length > 0) Console.WriteLine(r);
            }
            Application.Quit();   // end of input closes the program: the game quits unless it already did
            GameHost.Stop();
            return 0;
        }
    }
}
