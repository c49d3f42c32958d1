// Stand-in for the lock-data web service: console entry point.
// Usage: LicenceServer [--port 8731] [--quiet]
using System;
using System.Threading;

namespace LicenceServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = LockDataServer.DEFAULT_PORT;
            bool quiet = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--quiet") quiet = true;
                else { Console.Error.WriteLine("usage: LicenceServer [--port 8731] [--quiet]"); return 2; }
            }
            var server = new LockDataServer(port);
            if (!quiet) server.Log = Console.WriteLine;
            server.Start();
            Console.WriteLine("Lock-data service stand-in on {0} (refuses every call)", server.Url);
            var quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
            quit.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
