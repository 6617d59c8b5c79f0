// Starts the game-server stand-in: dotnet run --project stubs/GameServer -- --port 5080 [--seed FILE]...
using System;
using System.IO;
using System.Threading;

namespace GameServerStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = 5080;
            int i = Array.IndexOf(args, "--port");
            if (i >= 0 && i + 1 < args.Length)
                port = int.Parse(args[i + 1]);

            using (GameServer server = GameServer.Start(port))
            {
                for (i = 0; i + 1 < args.Length; i++)
                    if (args[i] == "--seed")
                        server.Seed(File.ReadAllText(args[i + 1]));
                server.Log = Console.Out;
                Console.WriteLine("Game server stand-in on " + server.Url + " (Ctrl+C stops it)");
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
    }
}
