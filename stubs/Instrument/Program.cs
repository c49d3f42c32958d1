// Stand-in for the breaker analyzer instrument: console entry point.
// Usage: Instrument [--serial 123456] [--model 700|600] [--firmware 1.25] [--locked] [--usb folder] [--quiet] [--resistance 85,92,88] [--current 100] [--starting-ms 100] [--stored-tests 3] [--erase-ms 0]
using System;
using System.Globalization;
using System.Threading;

namespace Instrument
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new InstrumentOptions { Log = Console.WriteLine };
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--stored-tests": options.StoredTests = int.Parse(args[++i]); break;
                    case "--erase-ms": options.EraseMs = int.Parse(args[++i]); break;
                    case "--serial": options.SerialNumber = args[++i]; break;
                    case "--model": options.Model = (byte)(args[++i].StartsWith("6") ? 6 : 7); break;
                    case "--firmware": options.FirmwareVersion = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
                    case "--locked": options.StartLocked = true; break;
                    case "--usb": options.UsbFolder = args[++i]; break;
                    case "--quiet": options.Log = null; break;
                    case "--resistance": options.ContactResistance = Array.ConvertAll(args[++i].Split(','), r => float.Parse(r, CultureInfo.InvariantCulture) * 1e-6f); break;
                    case "--current": options.TestCurrent = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
                    case "--starting-ms": options.StartingMs = int.Parse(args[++i]); break;
                    default:
                        Console.Error.WriteLine("usage: Instrument [--serial 123456] [--model 700|600] [--firmware 1.25] [--locked] [--usb folder] [--quiet] [--resistance 85,92,88] [--current 100] [--starting-ms 100] [--stored-tests 3] [--erase-ms 0]");
                        return 2;
                }
            }
            var server = new InstrumentServer(options);
            server.Start();
            Console.WriteLine("Instrument SN{0} model {1} firmware {2} {3} on 127.0.0.1 (UDP {4}, TCP {5}, TCP {6})",
                server.SerialNumber, options.Model == 6 ? 600 : 700, options.FirmwareVersion.ToString(CultureInfo.InvariantCulture),
                options.StartLocked ? "locked" : "unlocked", InstrumentServer.DISCOVERY_PORT, InstrumentServer.COMMAND_PORT, InstrumentServer.PIPE_PORT);
            var quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
            quit.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
