// Stand-in for the customer display: the public face of the stand-in. One DisplayStandIn is one
// display: a profile, its state, a log of every frame received, and the links it serves (TCP
// listeners on 127.0.0.1 and/or a serial pty made with socat). Tests use it in-process; the
// console program (Program.cs) only parses arguments and runs it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

namespace Display
{
    /// <summary>One received frame, its kind as parsed, and the reply written for it (or null).</summary>
    public sealed class FrameRecord
    {
        public int Index;
        public DateTime Time;
        public string Link;
        public string Kind;
        public byte[] Rx;
        public byte[] Tx;

        public override string ToString()
        {
            return string.Format("{0:HH:mm:ss.fff} [{1}] RX {2} | {3}{4}", Time, Link, DisplayStandIn.Hex(Rx, 48), Kind,
                Tx == null ? "" : " | TX " + DisplayStandIn.Hex(Tx, 48));
        }
    }

    public sealed class DisplayStandIn : IDisposable
    {
        readonly object sync = new object();
        readonly List<FrameRecord> log = new List<FrameRecord>();
        readonly List<IDisposable> links = new List<IDisposable>();
        readonly object outLock = new object();

        public DisplayStandIn(string profileName) : this(Profiles.Get(profileName))
        {
        }

        public DisplayStandIn(DisplayProfile profile)
        {
            Profile = profile;
            State = profile.CreateState();
            EraseAcks = profile.EraseAcks;
            // Commands VFD_Setup sends as hex text from CMD.cs (IAP, PlayList, cmdOpenFile,
            // cmdAbort, GetFWver_LM930), set to the values CMD.cs gives them; Delete has no
            // program value (the program sends non-hex text there), so its bytes are the
            // stand-in's own. SetCommand changes any of them.
            Commands["IAP"] = ParseHex("1D49B000");
            Commands["PlayList"] = ParseHex("1D49B001");
            Commands["OpenFile"] = ParseHex("1D49B003");
            Commands["Abort"] = ParseHex("1D49B004");
            Commands["Delete"] = ParseHex("1D49B005");
            Commands["Lm730CodePage"] = ParseHex("1D49F0");
        }

        public DisplayProfile Profile { get; private set; }
        public DisplayState State { get; private set; }

        /// <summary>Lock this to read State or change options while links are serving.</summary>
        public object Sync
        {
            get { return sync; }
        }

        /// <summary>No frame lines on stdout.</summary>
        public bool Quiet { get; set; }
        /// <summary>Acknowledge short unknown frames that end in silence with 0xAA.</summary>
        public bool AckUnknownFrames = true;
        /// <summary>Silence that ends a frame on the serial link, in ms.</summary>
        public int SerialSilenceMs = 50;
        /// <summary>Least silence that ends a frame on TCP; CSerial pauses max(50, 2 x length) ms after each write, so more is added per write.</summary>
        public int TcpSilenceMs = 60;
        /// <summary>0xAA count for the boot loader's erase frame 00 55 AA.</summary>
        public int EraseAcks;
        /// <summary>Pages a character table takes before the display answers 0xBB (0 = no limit).</summary>
        public int CharTablePageLimit;
        public long MaxFileSize = 128L * 1024 * 1024;
        public int MaxLog = 500000;

        /// <summary>
        /// Configurable command bytes: IAP, PlayList, OpenFile, Abort (CMD.cmdAbort), Delete and
        /// Lm730CodePage (CMD.GetFWver_LM930). A null entry is off.
        /// </summary>
        public readonly Dictionary<string, byte[]> Commands = new Dictionary<string, byte[]>();

        public void SetCommand(string name, string hex)
        {
            lock (sync)
            {
                if (!Commands.ContainsKey(name))
                    throw new ArgumentException("unknown command '" + name + "'; known: " + string.Join(", ", Commands.Keys));
                Commands[name] = string.IsNullOrEmpty(hex) ? null : ParseHex(hex);
            }
        }

        // ------------------------------------------------------------------ links

        /// <summary>Serves TCP on 127.0.0.1:port (0 picks a free port); returns the port.</summary>
        public int StartTcp(int port = 0)
        {
            var t = new TcpLink(this, port);
            lock (links)
                links.Add(t);
            TcpPort = t.Port;
            return t.Port;
        }

        public int TcpPort { get; private set; }

        /// <summary>
        /// Serves the serial pty: socat links directory/COMn to a pty pair, the stand-in serves
        /// the other end, and the port is registered where Windows lists plugged-in devices.
        /// Returns the COMn link path.
        /// </summary>
        public string StartSerial(string comName, string directory, SerialOptions options = null)
        {
            var s = new PtyLink(this, comName, directory, options ?? new SerialOptions());
            lock (links)
                links.Add(s);
            return s.LinkPath;
        }

        /// <summary>A session without transport: feed bytes and idle time by hand.</summary>
        public DisplaySession CreateSession(string name = "in-process")
        {
            return new DisplaySession(this, name);
        }

        /// <summary>Stops every link, removes the COMn links and the registry records.</summary>
        public void Stop()
        {
            List<IDisposable> all;
            lock (links)
            {
                all = new List<IDisposable>(links);
                links.Clear();
            }
            foreach (var l in all)
            {
                try { l.Dispose(); }
                catch (Exception e) { Print("stop: " + e.Message); }
            }
        }

        public void Dispose()
        {
            Stop();
        }

        // ------------------------------------------------------------------ log

        /// <summary>A copy of the frame log.</summary>
        public List<FrameRecord> Log
        {
            get { lock (sync) return new List<FrameRecord>(log); }
        }

        public void ClearLog()
        {
            lock (sync)
                log.Clear();
        }

        /// <summary>Frames whose kind starts with the given text.</summary>
        public List<FrameRecord> Frames(string kindPrefix)
        {
            lock (sync)
                return log.Where(r => r.Kind.StartsWith(kindPrefix, StringComparison.Ordinal)).ToList();
        }

        /// <summary>Waits until cond (run under Sync) holds; false on timeout.</summary>
        public bool WaitFor(Func<DisplayStandIn, bool> cond, int timeoutMs)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                lock (sync)
                    if (cond(this))
                        return true;
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(10);
            }
        }

        int counter;

        internal void AddRecord(string link, string kind, byte[] rx, byte[] tx)
        {
            var r = new FrameRecord { Index = ++counter, Time = DateTime.Now, Link = link, Kind = kind, Rx = rx, Tx = tx };
            lock (sync)
            {
                log.Add(r);
                if (log.Count > MaxLog)
                    log.RemoveRange(0, log.Count - MaxLog);
            }
            Print(r.ToString());
        }

        internal void Print(string line)
        {
            if (Quiet)
                return;
            lock (outLock)
                Console.WriteLine(line);
        }

        // ------------------------------------------------------------------ files

        /// <summary>Where VFD_Setup writes the playlist (mediaPlayListDownload).</summary>
        public const string PlayListFile = @"USERFILES\TEMPLATE\PLIST.LST";

        /// <summary>
        /// Content the display returns for a file name: a stored file; for property.fcpro the
        /// playlist the program last wrote (PLIST.LST) or, before that, a list of the stored
        /// media files in the same layout (title line, then Index,"FileName",Duration,Volume,Size).
        /// </summary>
        internal byte[] FileContent(string name)
        {
            MediaFile f;
            if (State.Files.TryGetValue(name, out f))
                return f.Data;
            if (!name.EndsWith("property.fcpro", StringComparison.OrdinalIgnoreCase))
                return null;
            if (State.Files.TryGetValue(PlayListFile, out f))
                return f.Data;
            var sb = new StringBuilder("Index,FileName,Duration,Volume,Size\r\n");
            int i = 0;
            foreach (var kv in State.Files.OrderBy(k => k.Key, StringComparer.Ordinal))
            {
                string n = kv.Key;
                int cut = n.LastIndexOf('\\');
                sb.Append(++i).Append(",\"").Append(cut >= 0 ? n.Substring(cut + 1) : n).Append("\",0,100,").Append(kv.Value.Data.Length).Append("\r\n");
            }
            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        // ------------------------------------------------------------------ helpers

        public static byte[] ParseHex(string hex)
        {
            string h = new string(hex.Where(Uri.IsHexDigit).ToArray());
            if (h.Length % 2 != 0)
                throw new FormatException("odd hex digit count: " + hex);
            var r = new byte[h.Length / 2];
            for (int i = 0; i < r.Length; i++)
                r[i] = byte.Parse(h.Substring(2 * i, 2), NumberStyles.HexNumber);
            return r;
        }

        public static string Hex(byte[] b, int max = int.MaxValue)
        {
            if (b == null)
                return "";
            string s = BitConverter.ToString(b, 0, Math.Min(b.Length, max)).Replace('-', ' ');
            return b.Length > max ? s + " ... (" + b.Length + " bytes)" : s;
        }
    }
}
