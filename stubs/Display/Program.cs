// Stand-in for the customer display (VFD/LCD pole display) that VFD_Setup reads, writes and
// tests. This console program only parses its arguments and runs a DisplayStandIn:
//
//   mono Display.exe PROFILE [--tcp PORT] [--com COMn [--dir DIR]] [options]
//
// Options: --vid XXXX --pid XXXX --instance ID --friendly TEXT --no-registry (serial records);
// --seconds N (stop after N s); --stdin (stop at end of standard input); --quiet;
// --erase-acks N; --page-limit N; --no-ack-unknown; --cmd NAME=HEX (IAP, PlayList, OpenFile,
// Abort, Delete, Lm730CodePage); --list (profiles). It stops cleanly on Ctrl-C, SIGINT, SIGTERM
// and SIGHUP, removing the COMn link and its registry records.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Display
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0 || args[0] == "--help" || args[0] == "-h")
                return Usage(null);
            if (args[0] == "--list")
            {
                foreach (string n in Profiles.Names)
                {
                    var p = Profiles.Get(n);
                    Console.WriteLine("{0,-11} type {1,2}{2}  {3}", n, p.FirmwareType, p.HiddenOnly ? " (hidden-only)" : "", p.Summary);
                }
                return 0;
            }

            DisplayStandIn dev;
            try { dev = new DisplayStandIn(args[0]); }
            catch (ArgumentException e) { return Usage(e.Message); }

            int tcp = -1, seconds = 0;
            string com = null, dir = ".";
            bool useStdin = false;
            var serial = new SerialOptions();
            try
            {
                for (int i = 1; i < args.Length; i++)
                {
                    string a = args[i];
                    Func<string> next = () => i + 1 < args.Length ? args[++i] : throw new ArgumentException(a + " needs a value");
                    switch (a)
                    {
                        case "--tcp": tcp = int.Parse(next()); break;
                        case "--com": com = next(); break;
                        case "--dir": dir = next(); break;
                        case "--vid": serial.Vid = next(); break;
                        case "--pid": serial.Pid = next(); break;
                        case "--instance": serial.Instance = next(); break;
                        case "--friendly": serial.FriendlyText = next(); break;
                        case "--no-registry": serial.Register = false; break;
                        case "--seconds": seconds = int.Parse(next()); break;
                        case "--stdin": useStdin = true; break;
                        case "--quiet": dev.Quiet = true; break;
                        case "--erase-acks": dev.EraseAcks = int.Parse(next()); break;
                        case "--page-limit": dev.CharTablePageLimit = int.Parse(next()); break;
                        case "--no-ack-unknown": dev.AckUnknownFrames = false; break;
                        case "--cmd":
                        {
                            string v = next();
                            int eq = v.IndexOf('=');
                            if (eq < 0) throw new ArgumentException("--cmd wants NAME=HEX");
                            dev.SetCommand(v.Substring(0, eq), v.Substring(eq + 1));
                            break;
                        }
                        default: throw new ArgumentException("unknown option " + a);
                    }
                }
                if (tcp < 0 && com == null)
                    throw new ArgumentException("give --tcp PORT and/or --com COMn");
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                return Usage(e.Message);
            }

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            WatchSigterm(stop);
            if (useStdin)
                new Thread(() =>
                {
                    try { while (Console.In.ReadLine() != null) { } }
                    catch { }
                    stop.Set();
                }) { IsBackground = true }.Start();

            try
            {
                if (tcp >= 0)
                    dev.StartTcp(tcp);
                if (com != null)
                    dev.StartSerial(com, dir, serial);
                Console.WriteLine("ready");
                if (seconds > 0)
                    stop.WaitOne(seconds * 1000);
                else
                    stop.WaitOne();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("error: " + e.Message);
                dev.Stop();
                return 1;
            }
            dev.Stop();
            return 0;
        }

        /// <summary>
        /// SIGTERM, SIGINT and SIGHUP: Mono delivers them through Mono.Unix.UnixSignal (Mono.Posix,
        /// part of Mono; CancelKeyPress alone misses a SIGINT sent to a process without a
        /// terminal). Loaded by reflection so the program needs nothing outside the standard library.
        /// </summary>
        static void WatchSigterm(ManualResetEvent stop)
        {
            try
            {
                Assembly posix = Assembly.Load("Mono.Posix, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
                Type signum = posix.GetType("Mono.Unix.Native.Signum");
                Type unixSignal = posix.GetType("Mono.Unix.UnixSignal");
                MethodInfo waitOne = unixSignal.GetMethod("WaitOne", new[] { typeof(int), typeof(bool) });
                foreach (string name in new[] { "SIGTERM", "SIGINT", "SIGHUP" })
                {
                    object sig = Activator.CreateInstance(unixSignal, Enum.Parse(signum, name));
                    new Thread(() =>
                    {
                        while (!(bool)waitOne.Invoke(sig, new object[] { -1, false })) { }
                        stop.Set();
                    }) { IsBackground = true }.Start();
                }
            }
            catch
            {
                // Not on Mono: SIGTERM keeps its default action.
            }
        }

        static int Usage(string error)
        {
            if (error != null)
                Console.Error.WriteLine("error: " + error);
            Console.Error.WriteLine("usage: mono Display.exe PROFILE [--tcp PORT] [--com COMn [--dir DIR]] [--seconds N] [--stdin] [--quiet]");
            Console.Error.WriteLine("       [--vid XXXX --pid XXXX --instance ID --friendly TEXT --no-registry]");
            Console.Error.WriteLine("       [--erase-acks N] [--page-limit N] [--no-ack-unknown] [--cmd NAME=HEX]...");
            Console.Error.WriteLine("       mono Display.exe --list");
            Console.Error.WriteLine("profiles: " + string.Join(", ", Profiles.Names));
            return 2;
        }
    }
}
