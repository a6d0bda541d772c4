// The server stand-in's command line: --port 7777 [--min-version 1.0] [--timeout 30] [--tables file.json]
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 7777;
            float minVersion = 0, timeout = 30;
            string tables = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                if (args[i] == "--port") port = int.Parse(v);
                else if (args[i] == "--min-version") minVersion = float.Parse(v, CultureInfo.InvariantCulture);
                else if (args[i] == "--timeout") timeout = float.Parse(v, CultureInfo.InvariantCulture);
                else if (args[i] == "--tables") tables = File.ReadAllText(v);
            }
            Server server = new Server(minVersion, timeout);
            if (tables != null) server.AddTables(tables);
            Console.WriteLine("Server stand-in listening on 127.0.0.1:" + server.Start(port));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
