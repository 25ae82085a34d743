// Stand-in for the customer display: the byte-stream engine of one link (a TCP connection or
// the serial pty). It parses the stream into commands (a command may arrive over several
// writes), answers only after a whole command, one reply per write, and never sends anything
// unasked. Frames it cannot parse end at a short silence; they are logged and, when short and
// followed by silence (the program is waiting), acknowledged with 0xAA (DisplayStandIn.AckUnknownFrames).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Display
{
    /// <summary>
    /// Each received byte is added to a buffer under the device's Sync lock, and Process then works
    /// through that buffer. While a transfer mode (pages, colours, message body, file data or file
    /// read) is active, StepMode takes the bytes; otherwise Parse tries the entries of dev.Commands
    /// first and then the fixed command prefixes, returning a length that is positive for a whole
    /// command, zero when more bytes are needed, or negative when no command starts there. Bytes
    /// that no command claims are scanned forward to the next offset where one can start, and Run
    /// logs them as display data or an unknown frame. Each handler reads or changes the shared
    /// DisplayState and returns reply bytes, which Record logs and queues until Feed, Idle or
    /// Closed hands them back through TakeReplies. Idle and Closed run Process with quiet set, so
    /// that commands whose payload runs to silence can finish and partial transfer chunks can be
    /// abandoned. A mode that gets no bytes for ModeTimeoutMs, which is at least 5000 ms, ends.
    /// </summary>
    public sealed class DisplaySession
    {
        readonly DisplayStandIn dev;
        readonly List<byte> buf = new List<byte>();
        readonly List<byte[]> replies = new List<byte[]>();
        readonly string link;

        /// <summary>Milliseconds of quiet after which the sender is taken to wait (set by the transport).</summary>
        public int SilenceMs = 50;
        int idleMs;

        enum Mode { Normal, Pages, Colors, MessageBody, FileData, FileRead }
        Mode mode = Mode.Normal;

        // Page mode: fixed-size chunks each answered by pageSink's reply.
        string pageKind;
        int pageSize, pagesLeft, pagesDone;
        Func<byte[], byte[]> pageSink;
        Action pageEnd;
        bool pageAllowsSelect, pageAllowsFontStart;

        int colorsLeft;
        int messageLine;

        // TD820 file transfer.
        string fileName;
        byte[] fileCrc;
        List<byte> fileData;
        long fileSize;
        byte[] readData;
        int readPos;
        bool readDone;

        // Settings written by 1D 49 15 03 on an LD380, answered at the lock command.
        byte[] pendingLd380Reply;

        internal DisplaySession(DisplayStandIn dev, string link)
        {
            this.dev = dev;
            this.link = link;
        }

        public string Link
        {
            get { return link; }
        }

        DisplayState S
        {
            get { return dev.State; }
        }

        DisplayProfile P
        {
            get { return dev.Profile; }
        }

        /// <summary>Bytes received and not yet parsed.</summary>
        public int Pending
        {
            get { lock (dev.Sync) return buf.Count; }
        }

        /// <summary>Feeds received bytes; returns the replies to write, in order, one write each.</summary>
        public List<byte[]> Feed(byte[] data, int count)
        {
            lock (dev.Sync)
            {
                idleMs = 0;
                for (int i = 0; i < count; i++)
                    buf.Add(data[i]);
                Process(false);
                return TakeReplies();
            }
        }

        public List<byte[]> Feed(byte[] data)
        {
            return Feed(data, data.Length);
        }

        /// <summary>Tells the session the line has been quiet for ms milliseconds.</summary>
        public List<byte[]> Idle(int ms)
        {
            lock (dev.Sync)
            {
                idleMs = ms;
                if (ms >= SilenceMs && (buf.Count > 0 || mode == Mode.MessageBody))
                    Process(true);
                if (mode != Mode.Normal && buf.Count == 0 && ms > ModeTimeoutMs)
                    EndMode("timed out");
                return TakeReplies();
            }
        }

        /// <summary>The link closed (TCP connection end): pending bytes are a last frame, modes end.</summary>
        public List<byte[]> Closed()
        {
            lock (dev.Sync)
            {
                idleMs = int.MaxValue / 2;
                Process(true);
                if (mode != Mode.Normal)
                {
                    EndMode("link closed");
                    Process(true);
                }
                if (buf.Count > 0)
                    Run(Take(buf.Count), true);
                return TakeReplies();
            }
        }

        int ModeTimeoutMs
        {
            get { return Math.Max(5000, SilenceMs * 4); }
        }

        List<byte[]> TakeReplies()
        {
            var r = new List<byte[]>(replies);
            replies.Clear();
            return r;
        }

        byte[] Take(int n)
        {
            byte[] r = buf.GetRange(0, n).ToArray();
            buf.RemoveRange(0, n);
            return r;
        }

        void Record(string kind, byte[] rx, byte[] tx)
        {
            dev.AddRecord(link, kind, rx, tx);
            if (tx != null && tx.Length > 0)
                replies.Add(tx);
        }

        // ------------------------------------------------------------------ main loop

        void Process(bool quiet)
        {
            for (int guard = 0; buf.Count > 0 && guard < 1000000; guard++)
            {
                if (mode != Mode.Normal)
                {
                    if (!StepMode(quiet))
                        return;
                    continue;
                }
                Cmd c = Parse(0, quiet);
                if (c.Len > 0)
                {
                    byte[] frame = Take(c.Len);
                    Record(c.Name, frame, c.Handle(frame));
                    continue;
                }
                if (c.Len == 0)
                {
                    if (!quiet || c.Name == "wait")
                        return;
                    // A command cut short by silence: nothing more will come.
                    Run(Take(buf.Count), true);
                    continue;
                }
                int q = 1;
                while (q < buf.Count && Parse(q, false).Len < 0)
                    q++;
                if (q < buf.Count)
                {
                    Run(Take(q), false);
                    continue;
                }
                if (!quiet)
                    return;
                Run(Take(buf.Count), true);
            }
        }

        /// <summary>Bytes that are no command: display data, padding, or a frame the stand-in cannot parse.</summary>
        void Run(byte[] run, bool endedBySilence)
        {
            if (run.Length == 0)
                return;
            bool display = run.All(b => b >= 0x20 || (b >= 0x08 && b <= 0x0D) || b == 0x00);
            if (display)
            {
                S.Screen.AddRange(run);
                Record(run.All(b => b == 0) ? "padding" : "display data", run, null);
                return;
            }
            byte[] core = run.SkipWhile(b => b == 0).ToArray();
            // Frames built from hidden strings are 2-3 bytes; a lone control byte is a display command.
            bool ack = dev.AckUnknownFrames && endedBySilence && core.Length >= 2 && core.Length <= 8;
            Record(ack ? "unknown frame (acked)" : "unknown frame", run, ack ? new byte[] { 0xAA } : null);
        }

        // ------------------------------------------------------------------ parser

        struct Cmd
        {
            public int Len;            // > 0 complete, 0 need more, < 0 not a command here
            public string Name;
            public Func<byte[], byte[]> Handle;
        }

        static readonly Cmd NoMatch = new Cmd { Len = -1 };
        static readonly Cmd NeedMore = new Cmd { Len = 0 };
        // A command whose payload runs to silence and has not begun yet: wait even when quiet.
        static readonly Cmd WaitMore = new Cmd { Len = 0, Name = "wait" };

        static Cmd C(int len, string name, Func<byte[], byte[]> h)
        {
            return new Cmd { Len = len, Name = name, Handle = h };
        }

        static byte[] None(byte[] f)
        {
            return null;
        }

        static byte[] Ack(params byte[] b)
        {
            return b.Length == 0 ? new byte[] { 0xAA } : b;
        }

        Cmd Parse(int p, bool quiet)
        {
            int a = buf.Count - p;
            Func<int, int> B = i => p + i < buf.Count ? buf[p + i] : -1;

            // Commands whose bytes the program hides or has not defined yet (configurable).
            foreach (var kv in dev.Commands)
            {
                byte[] pat = kv.Value;
                if (pat == null || pat.Length == 0)
                    continue;
                int n = Math.Min(a, pat.Length);
                bool same = true;
                for (int i = 0; i < n && same; i++)
                    same = buf[p + i] == pat[i];
                if (!same)
                    continue;
                if (a < pat.Length)
                    return NeedMore;
                Cmd x = ParseExtra(kv.Key, p, pat.Length);
                if (x.Len != -1)
                    return x;
            }

            int c0 = B(0);
            // Boot loader frames: 00/01/02/05 55 AA.
            if ((c0 == 0x00 || c0 == 0x01 || c0 == 0x02 || c0 == 0x05) && (a < 2 || B(1) == 0x55) && (a < 3 || B(2) == 0xAA))
            {
                if (c0 == 0x00 && !S.BootMode && a < 3)
                    return NoMatch; // padding NULs outside boot mode
                if (a < 3)
                    return NeedMore;
                if (c0 == 0x01)
                    return a < 262 ? NeedMore : C(262, "ISP block", IspBlock);
                return C(3, "ISP " + c0.ToString("X2") + " 55 AA", IspFrame);
            }

            switch (c0)
            {
                case 0x1D:
                    if (a < 2) return NeedMore;
                    if (B(1) == 0x49) return ParseGsI(p, a, B, quiet);
                    if (B(1) == 0x48) return ParseGsH(p, a, quiet);
                    return NoMatch;
                case 0x1B:
                    return ParseEsc(a, B);
                case 0x1C:
                    return ParseFs(a, B);
                case 0x1F:
                    return ParseUs(a, B);
                case 0x7E:
                    if (a < 2) return NeedMore;
                    if (B(1) != 0x3D) return NoMatch;
                    if (a < 4) return NeedMore;
                    if (B(3) != 0x7F) return NoMatch;
                    return C(4, "loader start 7E 3D " + B(2).ToString("X2") + " 7F", LoaderStart);
                case 0xAB:
                {
                    byte[] adv = { 0xAB, 0xF7, 0xFF, 0x51, 0x00, 0x08, 0x00, 0x00, 0x05 };
                    for (int i = 1; i < adv.Length; i++)
                    {
                        if (i >= a) return NeedMore;
                        if (B(i) != adv[i]) return NoMatch;
                    }
                    return C(9, "GetAdvSettings", f => new byte[] { S.AdvSet, S.AdvSupported, 0x00 });
                }
                case 0xAA:
                    // After 1C BC / 1C BD xx a lone AA starts the .dat loader (button11_Click):
                    // one AA answers it and one more says the table may come.
                    if (S.SelectedTable != null)
                        return C(1, ".dat loader start (AA)", f =>
                        {
                            StartCharPages(S.SelectedTable, false);
                            return new byte[] { 0xAA, 0xAA };
                        });
                    return C(1, "continue (AA)", None);
            }
            return NoMatch;
        }

        /// <summary>
        /// Payload that runs to the next silence: the command length, -1 while more may come, or
        /// -2 at silence before any payload byte (the payload may come in a later write).
        /// </summary>
        int PayloadToSilence(int p, int headerLen, bool quiet)
        {
            int payload = buf.Count - p - headerLen;
            if (!quiet)
                return -1;
            if (payload > 0 || idleMs >= Math.Max(1000, SilenceMs * 3))
                return headerLen + payload;
            return -2;
        }

        static Cmd Waiting(int len)
        {
            return len == -2 ? WaitMore : NeedMore;
        }

        Cmd ParseGsI(int p, int a, Func<int, int> B, bool quiet)
        {
            if (a < 3) return NeedMore;
            int x = B(2);
            switch (x)
            {
                case 0x01: return C(3, "GetVID", f => Ident(S.Vid));
                case 0x02: return C(3, "GetPID", f => Ident(S.Pid));
                case 0x03: return C(3, "Getdescription", f => Description());
                case 0x04: return C(3, "GetFirmware", f => Ident(S.Firmware));
                case 0x05: return C(3, "GetDotMatrixSize", f => Ident(S.DotMatrix));
                case 0x12: return C(3, "GetDeviceName", f => Ident(S.DeviceName));
                case 0x41: return C(3, "GetFirmware_R", f => Ident(S.FirmwareR));
                case 0x42: return C(3, "GetManufacture", f => Ident(S.Manufacturer));
                case 0x44: return C(3, "GetSerial", f => Ident(S.Serial));
                case 0x70: return C(3, "Ask_Codepage", f => CodePageTableReply());
                case 0x10:
                    if (a < 4) return NeedMore;
                    return C(4, "AskScreenModeList", f => Latin1(string.Join(",", S.Lists[DisplayState.ScreenMode].Entries.Select(e => e.Text))));
                case 0x0B:
                    if (a < 4) return NeedMore;
                    return C(4, "temporary code page", f =>
                    {
                        S.TempCodePage = f[3];
                        return null;
                    });
                case 0x15:
                    return ParseLcm(p, a, B, quiet);
                case 0x80:
                    if (a < 13) return NeedMore;
                    return C(13, "Isp1st (enter boot loader)", f =>
                    {
                        S.BootMode = true;
                        S.BootEntries++;
                        return Ack();
                    });
                case 0xA0:
                    if (a < 7) return NeedMore;
                    if (B(3) == 0x02)
                        return a < 263 ? NeedMore : C(263, "flash write 256", FlashWrite);
                    return C(7, "flash " + B(3).ToString("X2"), FlashOp);
                case 0xA1:
                    if (a < 14) return NeedMore;
                    return C(14, "ImmBaud", None);
                case 0xA8:
                    if (a < 4) return NeedMore;
                    return ParseRead(a, B);
                case 0xA9:
                    if (a < 4) return NeedMore;
                    return ParseWrite(p, a, B, quiet);
                case 0xB0:
                    if (a < 4) return NeedMore;
                    if (B(3) == 0x02) return ParseFileWrite(p, a, B);
                    return C(4, "1D 49 B0 " + B(3).ToString("X2") + " (unassigned)", None);
                case 0xC0:
                    if (a < 13) return NeedMore;
                    return C(13, "ReStart_R", Restart);
                case 0xEE:
                    return C(3, "GetSetting_LM930", f => new byte[] { 0xAA }.Concat(S.BuildLm930Block()).ToArray());
                case 0xEF:
                    return C(3, "SetSetting_LM930", f =>
                    {
                        StartPages("LM930 block", 256, 1, blk =>
                        {
                            S.ApplyLm930Block(blk);
                            return Ack();
                        }, null);
                        return Ack();
                    });
                case 0xF6:
                    return C(3, "GetVersion_LM930", f => Latin1(S.Firmware.PadRight(12).Substring(0, 12)));
                case 0xFF:
                    if (a < 5) return NeedMore;
                    return C(5, "Scroll_Unicode", None);
            }
            return C(3, "1D 49 " + x.ToString("X2") + " (unknown)", None);
        }

        Cmd ParseRead(int a, Func<int, int> B)
        {
            int k = B(3);
            switch (k)
            {
                case 1: case 2: case 3: case 4: case 5:
                    return C(4, "Get list " + k, f => ListReply(k));
                case 7:
                    if (a < 5) return NeedMore;
                    return C(5, "GetWelcomemessage " + B(4), f => MessageReply(f[4]));
                case 8:
                    return C(4, "GetStandbyMode", f => new byte[] { (byte)(S.StandbyOn ? 1 : 0), (byte)(S.StandbySeconds & 0xFF), (byte)(S.StandbySeconds >> 8), 0xAA });
                case 9:
                    return C(4, "GetMsgType", f => new byte[] { S.MessageType, 0x00, 0x00, 0xAA });
                case 10:
                    return C(4, "GetMsgLogoNo", f => new byte[] { S.LogoScroll, S.LogoStart, S.LogoEnd, 0xAA });
                case 11:
                    if (a < 5) return NeedMore;
                    return C(5, "GetMsgLogoData " + B(4), f =>
                    {
                        byte[] logo;
                        if (!S.Logos.TryGetValue(f[4], out logo))
                            logo = new byte[1280];
                        return logo.Concat(new byte[] { 0xAA }).ToArray();
                    });
                case 12:
                    return C(4, "GetSerial_R", f => Ident(S.Serial));
                case 13:
                    return C(4, "GetMsgLogoSec", f => new byte[] { S.LogoSeconds, 0x00, S.LogoWidth, 0xAA });
                case 14:
                    if (a < 5) return NeedMore;
                    return C(5, "ShowMsgLogNo " + B(4), f =>
                    {
                        S.ShownLogo = f[4];
                        return new byte[] { (byte)(S.Logos.ContainsKey(f[4]) ? 0xAA : 0x15) };
                    });
            }
            return C(4, "1D 49 A8 " + k.ToString("X2") + " (unknown)", None);
        }

        Cmd ParseWrite(int p, int a, Func<int, int> B, bool quiet)
        {
            int k = B(3);
            switch (k)
            {
                case 0:
                    return C(4, "SetColor", f =>
                    {
                        mode = Mode.Colors;
                        colorsLeft = 2;
                        return Ack();
                    });
                case 1: case 2: case 3: case 4: case 5:
                    if (a < 5) return NeedMore;
                    return C(5, "Set list " + k + " = " + B(4), f =>
                    {
                        var l = S.Lists[k];
                        if (!l.HasCode(f[4]))
                            return new byte[] { 0x15 };
                        l.Current = f[4];
                        return Ack();
                    });
                case 7:
                    if (P.ShortMessageHeader)
                    {
                        if (a < 5) return NeedMore;
                        return C(5, "SetMsg " + B(4), f =>
                        {
                            messageLine = f[4];
                            mode = Mode.MessageBody;
                            return Ack();
                        });
                    }
                    if (a < 6) return NeedMore;
                    {
                        int len = PayloadToSilence(p, 6, quiet);
                        if (len < 0) return Waiting(len);
                        return C(len, "SetMsg line " + B(4), f => SetMessage(f[4], f[5] != 0, f.Skip(6).ToArray(), 2));
                    }
                case 8:
                    if (a < 7) return NeedMore;
                    return C(7, "SetStandbyMode", f =>
                    {
                        S.StandbyOn = f[4] != 0;
                        S.StandbySeconds = f[5] + f[6] * 256;
                        return Ack();
                    });
                case 9:
                    if (a < 5) return NeedMore;
                    return C(5, "SetMsgType " + B(4), f =>
                    {
                        S.MessageType = f[4];
                        return Ack();
                    });
                case 10:
                    if (a < 7) return NeedMore;
                    return C(7, "SetMsgLogo", f =>
                    {
                        S.LogoScroll = f[4];
                        S.LogoStart = f[5];
                        S.LogoEnd = f[6];
                        return Ack();
                    });
                case 11:
                    if (a < 5) return NeedMore;
                    return C(5, "SetLogo " + B(4), f =>
                    {
                        int slot = f[4];
                        var data = new List<byte>();
                        StartPages("logo " + slot, 256, 5, page =>
                        {
                            data.AddRange(page);
                            if (data.Count == 1280)
                                S.Logos[slot] = data.ToArray();
                            return Ack();
                        }, null);
                        return Ack();
                    });
                case 12:
                {
                    int len = PayloadToSilence(p, 4, quiet);
                    if (len < 0) return Waiting(len);
                    return C(len, "SetSerial_R", f =>
                    {
                        S.Serial = PayloadText(f, 4);
                        return Ack();
                    });
                }
                case 13:
                    if (a < 5) return NeedMore;
                    return C(5, "SetMsgLogoSec " + B(4), f =>
                    {
                        S.LogoSeconds = f[4];
                        return Ack();
                    });
            }
            if (a < 5) return NeedMore;
            return C(5, "1D 49 A9 " + k.ToString("X2") + " (unknown)", None);
        }

        /// <summary>1D 49 15 xx: the LCM / LD380 settings group.</summary>
        Cmd ParseLcm(int p, int a, Func<int, int> B, bool quiet)
        {
            if (a < 4) return NeedMore;
            int sub = B(3);
            switch (sub)
            {
                case 0x01:
                    return C(4, "unLockSetting", None);
                case 0x02:
                    return C(4, "GetSetting block", f => P.FirmwareType == 8 ? S.BuildLd380Block() : S.BuildLcmBlock());
                case 0x1F:
                    return C(4, "LockSetting", f =>
                    {
                        byte[] r = pendingLd380Reply;
                        pendingLd380Reply = null;
                        return r;
                    });
                case 0x03:
                {
                    // The settings run to the lock command (1D 49 15 1F) or to silence; nothing is
                    // answered (CSerial's TransferComplete after it just times out).
                    int end = -1;
                    for (int i = p + 4; i + 3 < buf.Count && end < 0; i++)
                        if (buf[i] == 0x1D && buf[i + 1] == 0x49 && buf[i + 2] == 0x15 && buf[i + 3] == 0x1F)
                            end = i - p;
                    if (end < 0 && !quiet)
                        return NeedMore;
                    if (end < 0)
                        end = a;
                    return C(end, "SetSetting block", LcmSet);
                }
            }
            return C(4, "1D 49 15 " + sub.ToString("X2"), None);
        }

        /// <summary>1D 48 "LABAU labau" sel, then text to silence: the RD identity writes.</summary>
        Cmd ParseGsH(int p, int a, bool quiet)
        {
            if (a < 14) return NeedMore;
            int len = PayloadToSilence(p, 14, quiet);
            if (len < 0) return Waiting(len);
            int sel = buf[p + 13];
            string[] names = { "SetVID", "SetPID", "SetDeviceName", "Setdescription", "Set 4", "SetSerial" };
            return C(len, sel < names.Length ? names[sel] : "1D 48 set " + sel, f =>
            {
                string text = PayloadText(f, 14);
                switch (f[13])
                {
                    case 0: S.Vid = text; break;
                    case 1: S.Pid = text; break;
                    case 2: S.DeviceName = text; break;
                    case 3: S.Description = text; break;
                    case 5: S.Serial = text; break;
                    default: return null;
                }
                return Ack();
            });
        }

        Cmd ParseEsc(int a, Func<int, int> B)
        {
            if (a < 2) return NeedMore;
            int x = B(1);
            switch (x)
            {
                case 0x40: return C(2, "Reset", None);
                case 0xEE:
                    return C(2, "GetSetting_HP220", f => HasHp220Block ? S.BuildHp220Block() : null);
                case 0xEC:
                    return C(2, "GetSetting_LD", f => P.FirmwareType == 5 ? S.BuildLdBlock() : null);
                case 0xEA:
                    if (a < 12) return NeedMore;
                    return C(12, "IspLD9601stcmd (enter boot loader)", f =>
                    {
                        S.BootMode = true;
                        S.BootEntries++;
                        return null;
                    });
                case 0xEF:
                    if (a < 12) return NeedMore;
                    return C(12, "loader entry 1B EF", None);
                case 0xCC:
                    if (a < 3) return NeedMore;
                    if (B(2) == 0xDD)
                        return a < 17 ? NeedMore : C(17, "LD220 boot entry", None);
                    return C(2, "ESC CC", None);
                case 0x74: case 0x52: case 0x7F:
                    if (a < 3) return NeedMore;
                    return C(3, "ESC " + x.ToString("X2"), Show);
                case 0x70:
                    if (a < 4) return NeedMore;
                    return C(4, "ESC 70", Show);
            }
            return C(2, "ESC " + x.ToString("X2"), Show);
        }

        Cmd ParseFs(int a, Func<int, int> B)
        {
            if (a < 2) return NeedMore;
            int x = B(1);
            switch (x)
            {
                case 0x41: return C(2, "ReStart", Restart);
                case 0xBC: return C(2, "select table BC", SelectTable);
                case 0xBD:
                    if (a < 3) return NeedMore;
                    return C(3, "select table BD " + B(2).ToString("X2"), SelectTable);
                case 0xCC:
                case 0xCD:
                    return C(2, "DownloadFont " + x.ToString("X2"), f =>
                    {
                        S.FontArmedPages = f[1] == 0xCD ? 0x1000 : 0x2000;
                        S.FontPages.Clear();
                        StartFontPages();
                        return Ack();
                    });
                case 0xDD:
                    if (a < 5) return NeedMore;
                    return C(5, "Get LD380 message " + B(3).ToString("X2"), f =>
                    {
                        int line = Math.Max(0, Math.Min(3, (f[3] - 0xB0) / 0x10));
                        return S.LineBytes(line, 256, true);
                    });
                case 0x3E:
                    if (a < 3) return NeedMore;
                    return C(3, "FS 3E " + B(2).ToString("X2"), f => Ack());
            }
            return C(2, "FS " + x.ToString("X2"), Show);
        }

        Cmd ParseUs(int a, Func<int, int> B)
        {
            if (a < 2) return NeedMore;
            int x = B(1);
            if (x == 0x28)
            {
                if (a < 3) return NeedMore;
                switch (B(2))
                {
                    case 0x11:
                        if (a < 5) return NeedMore;
                        return C(5, "GetColors", f => ColorsReply());
                    case 0x0B:
                        if (a < 7) return NeedMore;
                        return C(7, "US ( 0B", Show);
                    case 0x0D:
                        if (a < 4) return NeedMore;
                        return C(4, "US ( 0D", Show);
                    case 0x42:
                        if (a < 7) return NeedMore;
                        return C(7, "US ( 42 ask", f => f[6] == 0x42 ? Latin1(S.Manufacturer) : Latin1(S.Firmware));
                }
                return C(3, "US ( " + B(2).ToString("X2"), Show);
            }
            switch (x)
            {
                case 0x43: case 0x45: case 0x72:
                    if (a < 3) return NeedMore;
                    return C(3, "US " + x.ToString("X2"), Show);
            }
            return C(2, "US " + x.ToString("X2"), Show);
        }

        /// <summary>1D 49 B0 02 [L] name 00 CRC(4) size(5): a TD820 file write.</summary>
        Cmd ParseFileWrite(int p, int a, Func<int, int> B)
        {
            if (a < 5) return NeedMore;
            int L = B(4);
            int total = 4 + 1 + L + 4 + 5;
            if (a < total) return NeedMore;
            return C(total, "WriteFile", f =>
            {
                string name = Encoding.UTF8.GetString(f, 5, Math.Max(0, L - 1));
                byte[] crc = f.Skip(5 + L).Take(4).ToArray();
                long size = 0;
                for (int i = 0; i < 5; i++)
                    size |= (long)f[5 + L + 4 + i] << (8 * i);
                if (size > dev.MaxFileSize)
                    return new byte[] { 0x01 };
                fileName = name;
                fileCrc = crc;
                fileSize = size;
                fileData = new List<byte>();
                if (size == 0)
                    return new byte[] { 0x00 }.Concat(FinishFile()).ToArray();
                mode = Mode.FileData;
                return new byte[] { 0x00 };
            });
        }

        /// <summary>Commands from the configurable table (DisplayStandIn.Commands).</summary>
        Cmd ParseExtra(string name, int p, int len)
        {
            int a = buf.Count - p;
            switch (name)
            {
                case "IAP":
                    return C(len, "IAP", f =>
                    {
                        S.IapCount++;
                        return Ack();
                    });
                case "PlayList":
                    return C(len, "PlayList", f =>
                    {
                        S.PlayListCount++;
                        return Ack();
                    });
                case "Abort":
                    return C(len, "Abort", f =>
                    {
                        if (mode == Mode.FileData || mode == Mode.FileRead)
                            mode = Mode.Normal;
                        fileData = null;
                        return Ack();
                    });
                case "OpenFile":
                case "Delete":
                {
                    if (a < len + 1) return NeedMore;
                    int L = buf[p + len];
                    if (a < len + 1 + L) return NeedMore;
                    int total = len + 1 + L;
                    if (name == "Delete")
                        return C(total, "DeleteFile", f =>
                        {
                            string n = Encoding.UTF8.GetString(f, len + 1, Math.Max(0, L - 1));
                            return new byte[] { (byte)(S.Files.Remove(n) ? 0xAA : 0x15) };
                        });
                    return C(total, "OpenFile", f => OpenFile(Encoding.UTF8.GetString(f, len + 1, Math.Max(0, L - 1))));
                }
                case "Lm730CodePage":
                    return C(len, "LM730 code page start", f =>
                    {
                        StartCharPages("LM730", false);
                        return Ack();
                    });
            }
            return NoMatch;
        }

        // ------------------------------------------------------------------ modes

        void StartPages(string kind, int size, int count, Func<byte[], byte[]> sink, Action end)
        {
            mode = Mode.Pages;
            pageKind = kind;
            pageSize = size;
            pagesLeft = count;
            pagesDone = 0;
            pageSink = sink;
            pageEnd = end;
            pageAllowsSelect = false;
            pageAllowsFontStart = false;
        }

        void StartFontPages()
        {
            int count = S.FontArmedPages;
            StartPages("font", 256, count, page =>
            {
                S.FontPages.Add(page);
                S.FontArmedPages = 0;
                return Ack();
            }, null);
            pageAllowsFontStart = true;
        }

        void StartCharPages(string table, bool selectFirst)
        {
            string id = table;
            StartPages("table " + id, 256, -1, page =>
            {
                List<byte[]> pages;
                if (!S.CharTables.TryGetValue(id, out pages))
                    S.CharTables[id] = pages = new List<byte[]>();
                if (pagesDone == 0)
                    pages.Clear();
                pages.Add(page);
                if (dev.CharTablePageLimit > 0 && pages.Count >= dev.CharTablePageLimit)
                    return new byte[] { 0xBB };
                return Ack();
            }, null);
            pageAllowsSelect = selectFirst;
        }

        void EndMode(string why)
        {
            if (mode == Mode.FileData)
                fileData = null;
            dev.AddRecord(link, "mode " + mode + (mode == Mode.Pages ? " (" + pageKind + ", " + pagesDone + " pages)" : "") + " ended: " + why, new byte[0], null);
            mode = Mode.Normal;
            pageEnd?.Invoke();
            pageEnd = null;
        }

        /// <summary>One step in a transfer mode; false when it must wait for more bytes.</summary>
        bool StepMode(bool quiet)
        {
            switch (mode)
            {
                case Mode.Pages:
                    if (pagesDone == 0 && pageAllowsSelect && buf.Count >= 2 && buf[0] == 0x1C && (buf[1] == 0xBC || buf[1] == 0xBD))
                    {
                        int n = buf[1] == 0xBC ? 2 : 3;
                        if (buf.Count < n)
                            return quiet ? Abandon() : false;
                        byte[] f = Take(n);
                        Record("select table (in download)", f, null);
                        string id = TableId(f);
                        S.SelectedTable = id;
                        S.CharArmed = false;
                        StartCharPages(id, false);
                        return true;
                    }
                    if (pagesDone == 0 && pageAllowsFontStart && buf.Count >= 4 && buf[0] == 0x7E && buf[1] == 0x3D && buf[2] == 0x01 && buf[3] == 0x7F)
                    {
                        Record("font loader start", Take(4), new byte[] { 0xAA, 0xAA });
                        return true;
                    }
                    if (buf.Count >= pageSize)
                    {
                        byte[] page = Take(pageSize);
                        pagesDone++;
                        Record(pageKind + " page " + pagesDone, page, pageSink(page));
                        if (pagesLeft > 0 && --pagesLeft == 0)
                        {
                            mode = Mode.Normal;
                            pageEnd?.Invoke();
                            pageEnd = null;
                        }
                        return true;
                    }
                    return quiet ? Abandon() : false;

                case Mode.Colors:
                    if (buf[0] != (byte)'F' && buf[0] != (byte)'B')
                    {
                        mode = Mode.Normal;
                        return true;
                    }
                    if (buf.Count < 4)
                        return quiet ? Abandon() : false;
                    {
                        byte[] f = Take(4);
                        byte[] bgr = f.Skip(1).ToArray();
                        if (f[0] == (byte)'F') S.ForeColor = bgr; else S.BackColor = bgr;
                        if (--colorsLeft == 0)
                            mode = Mode.Normal;
                        Record(f[0] == (byte)'F' ? "fore colour" : "back colour", f, Ack());
                    }
                    return true;

                case Mode.MessageBody:
                    if (!quiet || buf.Count == 0)
                        return false;
                    {
                        byte[] f = Take(buf.Count);
                        mode = Mode.Normal;
                        Record("message body line " + messageLine, f, SetMessage(messageLine, f[0] != 0, f.Skip(1).ToArray(), 1));
                    }
                    return true;

                case Mode.FileData:
                {
                    int need = (int)Math.Min(8192, fileSize - fileData.Count);
                    if (buf.Count < need)
                        return quiet ? Abandon() : false;
                    byte[] chunk = Take(need);
                    fileData.AddRange(chunk);
                    byte[] reply = { 0xAA };
                    if (fileData.Count >= fileSize)
                    {
                        reply = reply.Concat(FinishFile()).ToArray();
                        mode = Mode.Normal;
                    }
                    Record("file data " + fileName, chunk, reply);
                    return true;
                }

                case Mode.FileRead:
                    if (buf[0] != 0xAA)
                    {
                        mode = Mode.Normal;
                        return true;
                    }
                    {
                        byte[] f = Take(1);
                        if (readDone)
                        {
                            mode = Mode.Normal;
                            Record("file read end", f, null);
                            return true;
                        }
                        int n = Math.Min(8192, readData.Length - readPos);
                        byte[] chunk = readData.Skip(readPos).Take(n).ToArray();
                        readPos += n;
                        readDone = readPos >= readData.Length;
                        Record("file read chunk", f, chunk);
                    }
                    return true;
            }
            mode = Mode.Normal;
            return true;
        }

        /// <summary>A transfer mode met silence with a partial chunk: leave it and parse the bytes as commands.</summary>
        bool Abandon()
        {
            if (idleMs < Math.Max(1000, SilenceMs))
                return false;
            EndMode("partial chunk of " + buf.Count + " bytes at silence");
            return true;
        }

        // ------------------------------------------------------------------ handlers

        static byte[] Latin1(string s)
        {
            return Encoding.GetEncoding(28591).GetBytes(s ?? "");
        }

        byte[] Ident(string s)
        {
            return P.AnswersGetVid ? Latin1(s) : null;
        }

        byte[] Description()
        {
            if (!P.AnswersGetVid)
                return null;
            byte[] d = Latin1(S.Description);
            return P.DescriptionEndsWithAck ? d.Concat(new byte[] { 0xAA }).ToArray() : d;
        }

        bool HasHp220Block
        {
            get { return P.FirmwareType == 1 || P.FirmwareType == 2 || P.FirmwareType == 3 || P.FirmwareType == 6; }
        }

        /// <summary>Text of a write's payload, without the trailing terminator (control bytes).</summary>
        static string PayloadText(byte[] f, int start)
        {
            int end = f.Length;
            while (end > start && f[end - 1] < 0x20)
                end--;
            return Encoding.GetEncoding(28591).GetString(f, start, end - start);
        }

        /// <summary>List reply: [current] then per entry [code] text 20 0D, entries joined by 0A, ended by 0B.</summary>
        byte[] ListReply(int k)
        {
            var l = S.Lists[k];
            var r = new List<byte> { l.Current };
            for (int i = 0; i < l.Entries.Count; i++)
            {
                r.Add(l.Entries[i].Code);
                r.AddRange(Latin1(l.Entries[i].Text));
                r.Add(0x20);
                r.Add(0x0D);
                r.Add(i == l.Entries.Count - 1 ? (byte)0x0B : (byte)0x0A);
            }
            if (l.Entries.Count == 0)
                r.Add(0x0B);
            return r.ToArray();
        }

        /// <summary>1D 49 70 reply: [num] text 0D per entry, joined by 0A, ended by 0B, in one write.</summary>
        byte[] CodePageTableReply()
        {
            var table = S.CodePageTable.Count > 0 ? S.CodePageTable : S.Lists[DisplayState.CodePage].Entries;
            var r = new List<byte>();
            for (int i = 0; i < table.Count; i++)
            {
                r.Add(table[i].Code);
                r.AddRange(Latin1(table[i].Text));
                r.Add(0x0D);
                r.Add(i == table.Count - 1 ? (byte)0x0B : (byte)0x0A);
            }
            return r.ToArray();
        }

        byte[] MessageReply(int n)
        {
            var r = new List<byte> { (byte)n };
            if (n < 1 || n > 4)
            {
                r.Add(0);
                r.Add(0xAA);
                return r.ToArray();
            }
            MessageLine m = S.Messages[n - 1];
            r.Add((byte)(m.Scroll ? 1 : 0));
            switch (P.MessageFormat)
            {
                case MessageFormat.Marker:
                    r.Add(0x80); r.Add(0x03);
                    r.AddRange(m.Text);
                    r.Add(0x80); r.Add(0x03);
                    r.Add(0xAA);
                    break;
                case MessageFormat.Utf16TwoTrailing:
                    r.AddRange(m.Text);
                    r.Add(0x00); r.Add(0xAA);
                    break;
                default:
                    r.AddRange(m.Text);
                    r.Add(0xAA);
                    break;
            }
            return r.ToArray();
        }

        /// <summary>Stores a message line; the terminator the program appends (trailing NULs) is dropped.</summary>
        byte[] SetMessage(int n, bool scroll, byte[] text, int acks)
        {
            if (n < 1 || n > 4)
                return new byte[] { 0x15 };
            int end = text.Length;
            while (end > 0 && text[end - 1] == 0)
                end--;
            bool utf16 = P.MessageFormat == MessageFormat.Utf16OneTrailing || P.MessageFormat == MessageFormat.Utf16TwoTrailing;
            if (utf16 && end % 2 == 1)
                end++;
            S.Messages[n - 1].Text = text.Take(end).ToArray();
            S.Messages[n - 1].Scroll = scroll;
            return Enumerable.Repeat((byte)0xAA, acks).ToArray();
        }

        byte[] ColorsReply()
        {
            var r = new List<byte> { 0x00, (byte)'F' };
            r.AddRange(S.ForeColor);
            r.Add((byte)'B');
            r.AddRange(S.BackColor);
            r.AddRange(new byte[] { 0, 0, 0, 0, 0x0B });
            return r.ToArray();
        }

        byte[] Show(byte[] f)
        {
            S.Screen.AddRange(f);
            return null;
        }

        byte[] Restart(byte[] f)
        {
            S.Restarts++;
            return null;
        }

        static string TableId(byte[] f)
        {
            return f.Length > 2 ? f[1].ToString("X2") + " " + f[2].ToString("X2") : f[1].ToString("X2");
        }

        byte[] SelectTable(byte[] f)
        {
            S.SelectedTable = TableId(f);
            if (S.CharArmed)
            {
                S.CharArmed = false;
                StartCharPages(S.SelectedTable, false);
            }
            return null;
        }

        /// <summary>7E 3D xx 7F: loader start for fonts (after 1C CC/CD) or character tables.</summary>
        byte[] LoaderStart(byte[] f)
        {
            byte v = f[2];
            if (v == 0x01 && S.FontArmedPages > 0)
            {
                StartFontPages();
                return new byte[] { 0xAA, 0xAA };
            }
            if (v == 0x01)
            {
                StartCharPages(S.SelectedTable ?? "7E3D01", false);
                return Ack();
            }
            // 81 and 02: the table select comes next (possibly on a new connection).
            S.CharArmed = true;
            StartCharPages(S.SelectedTable ?? "7E3D" + v.ToString("X2"), true);
            return new byte[] { (byte)(v == 0x02 ? 0x5F : 0xAA) };
        }

        byte[] IspFrame(byte[] f)
        {
            if (!S.BootMode)
                return null;
            switch (f[0])
            {
                case 0x02:
                    return Ack();
                case 0x00:
                    S.EraseCount++;
                    S.FlashBlocks.Clear();
                    return Enumerable.Repeat((byte)0xAA, Math.Max(1, dev.EraseAcks)).ToArray();
                case 0x05:
                    S.IspEndCount++;
                    S.BootMode = false;
                    return Ack();
            }
            return null;
        }

        byte[] IspBlock(byte[] f)
        {
            if (!S.BootMode)
                return null;
            int addr = (f[3] << 16) | (f[4] << 8) | f[5];
            S.FlashBlocks[addr] = f.Skip(6).Take(256).ToArray();
            return Ack();
        }

        byte[] FlashOp(byte[] f)
        {
            int addr = (f[4] << 16) | (f[5] << 8) | f[6];
            switch (f[3])
            {
                case 0x20:
                case 0xD8:
                {
                    int size = f[3] == 0x20 ? 0x1000 : 0x10000;
                    S.SpiErased.Add(addr);
                    foreach (int k in S.SpiFlash.Keys.Where(k => k >= addr && k < addr + size).ToList())
                        S.SpiFlash.Remove(k);
                    return Ack();
                }
                case 0x80:
                    return BitConverter.GetBytes(S.PowerHours);
            }
            return Ack();
        }

        byte[] FlashWrite(byte[] f)
        {
            int addr = (f[4] << 16) | (f[5] << 8) | f[6];
            S.SpiFlash[addr] = f.Skip(7).Take(256).ToArray();
            return Ack();
        }

        byte[] LcmSet(byte[] f)
        {
            byte[] data = f.Skip(4).ToArray();
            S.LcmSetFrame = data;
            if (P.FirmwareType == 8)
            {
                S.ApplyLd380Digits(data);
                pendingLd380Reply = data.Take(6).Concat(new byte[] { 0xAA, 0xAA }).ToArray();
            }
            return null;
        }

        byte[] FinishFile()
        {
            byte[] data = fileData.ToArray();
            uint crc = Crc32.Compute(data);
            byte[] be = { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc };
            bool ok = fileCrc.SequenceEqual(be) || fileCrc.SequenceEqual(be.Reverse());
            S.Files[fileName] = new MediaFile { Data = data, Crc = fileCrc };
            fileData = null;
            return new byte[] { (byte)(ok ? 0x00 : 0x01) };
        }

        byte[] OpenFile(string name)
        {
            byte[] data = dev.FileContent(name);
            if (data == null)
                return new byte[] { 0xFF };
            readData = data;
            readPos = 0;
            readDone = false;
            mode = Mode.FileRead;
            uint crc = Crc32.Compute(data);
            var r = new List<byte> { 0x00, (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc };
            for (int i = 0; i < 5; i++)
                r.Add((byte)((long)data.Length >> (8 * i)));
            return r.ToArray();
        }
    }
}
