// The game server's plain stand-in, not a rebuilt server.
// dotnet run --project stubs/GameServer -- PORT [SETTINGS]: listens on 127.0.0.1:PORT until stopped,
// with the supply, announcements, online activities, mails and ad id of SETTINGS (default: the
// settings.json beside the program); prints a line per message.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static string DefaultSettings
        {
            get { return Path.Combine(AppContext.BaseDirectory, "settings.json"); }
        }

        public static void Main(string[] args)
        {
            var server = new Server(Settings.Load(args.Length > 1 ? args[1] : DefaultSettings));
            server.Log = Console.WriteLine;
            server.Start(int.Parse(args[0]));
            Console.WriteLine("game server stand-in on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
