// Stand-in for the LCA web service: command line start of the server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace LcaServer
{
    public static class Program
    {
        /// <summary>
        /// LcaServer.exe [port] [name:password ...] [--store DIR] [--data DIR]; serves until Ctrl+C.
        /// </summary>
        public static int Main(string[] args)
        {
            int port = 8085;
            string dataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            string storeDir = Path.Combine(Path.GetTempPath(), "LcaServer-store");
            var users = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--store" && i + 1 < args.Length)
                    storeDir = args[++i];
                else if (args[i] == "--data" && i + 1 < args.Length)
                    dataDir = args[++i];
                else if (args[i].Contains(":"))
                    users[args[i].Substring(0, args[i].IndexOf(':'))] = args[i].Substring(args[i].IndexOf(':') + 1);
                else if (!int.TryParse(args[i], out port))
                {
                    Console.Error.WriteLine("Usage: LcaServer.exe [port] [name:password ...] [--store DIR] [--data DIR]");
                    return 1;
                }
            }
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            using (var service = new Service(port, dataDir, storeDir, users))
            {
                service.Start();
                Console.WriteLine("Listening on " + service.BaseUrl + " (store: " + Path.GetFullPath(storeDir) + ")");
                stop.WaitOne();
            }
            return 0;
        }
    }
}
