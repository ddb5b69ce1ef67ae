// Runs the factory server stand-in (see Server.cs) until Ctrl+C.
// FactoryServer.exe [--port 18080] [--out factory-server-out]
using System;
using System.IO;
using System.Threading;

namespace FactoryServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 18080;
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "factory-data.json");
            if (!File.Exists(dataFile))
            {
                dataFile = Path.Combine("stubs", "FactoryServer", "factory-data.json");
            }
            string outDir = "factory-server-out";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[i + 1]);
                        break;
                    case "--out":
                        outDir = args[i + 1];
                        break;
                    default:
                        Console.Error.WriteLine("Unknown option " + args[i]);
                        return 2;
                }
            }
            if (args.Length % 2 != 0)
            {
                Console.Error.WriteLine("Usage: FactoryServer.exe [--port 18080] [--out DIR]");
                return 2;
            }
            Server server = new Server(port, dataFile, outDir);
            server.Start();
            Console.WriteLine("Factory server stand-in on " + server.CentralUrl + " and " + server.KeyServerUrl);
            Console.WriteLine("Data " + Path.GetFullPath(dataFile) + ", reports in " + Path.GetFullPath(outDir) + ". Ctrl+C stops.");
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
