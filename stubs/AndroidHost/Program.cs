// Stand-in for an Android device: run it to start the app; type commands on standard input.
using System;
using System.Threading;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new Host();
            var input = new Thread(() => {
                string line;
                while ((line = Console.ReadLine()) != null) {
                    var result = host.Do(line);
                    if (result.Length > 0) Console.WriteLine(result);
                    Console.Out.Flush();
                    if (result == "bye") return;
                    if (host.HasExited && result.StartsWith("exited")) return;
                }
                host.Stop();
            }) { IsBackground = true, Name = "stdin" };
            host.Exited += reason => Console.WriteLine("exited: " + reason);
            host.Run(input.Start);
            Console.Out.Flush();
            // The process ends with its UI loop, as a device ends the app's process, whatever
            // threads the app left running (its connection's, after quit).
            Environment.Exit(0);
            return 0;
        }
    }
}
