// Stand-in for the customer display: the display's own state. The write commands change it
// and every read reply is computed from it; a profile (Profiles.cs) only gives its first values.
// The whole-block settings that some firmware types read and write (1D 49 EE/EF, 1B EE, 1B EC,
// the LCM and LD380 blocks) are built from and parsed back into the same fields.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Display
{
    /// <summary>One item of a setting list: the code the display uses and the text it shows.</summary>
    public sealed class ListEntry
    {
        public byte Code;
        public string Text;

        public ListEntry(byte code, string text)
        {
            Code = code;
            Text = text;
        }

        public ListEntry Clone()
        {
            return new ListEntry(Code, Text);
        }
    }

    /// <summary>A setting list (baud, screen mode, ...) with its current code.</summary>
    public sealed class ListSetting
    {
        public List<ListEntry> Entries = new List<ListEntry>();
        public byte Current;

        /// <summary>Index of the current code in Entries, or 0 when it is not listed.</summary>
        public int CurrentIndex
        {
            get
            {
                int i = Entries.FindIndex(e => e.Code == Current);
                return i < 0 ? 0 : i;
            }
        }

        public string CurrentText
        {
            get { return Entries.Count == 0 ? "" : Entries[CurrentIndex].Text; }
        }

        public bool HasCode(byte code)
        {
            return Entries.Any(e => e.Code == code);
        }

        /// <summary>Selects entry i (clamped to the list).</summary>
        public void SetIndex(int i)
        {
            if (Entries.Count == 0)
                return;
            i = Math.Max(0, Math.Min(Entries.Count - 1, i));
            Current = Entries[i].Code;
        }

        public ListSetting Clone()
        {
            return new ListSetting { Entries = Entries.Select(e => e.Clone()).ToList(), Current = Current };
        }
    }

    /// <summary>A welcome message line: scroll flag and the text bytes as the display keeps them.</summary>
    public sealed class MessageLine
    {
        public bool Scroll;
        public byte[] Text = new byte[0];
    }

    /// <summary>One TD820 media file as received: the bytes and the CRC-32 the program sent.</summary>
    public sealed class MediaFile
    {
        public byte[] Data;
        public byte[] Crc;
    }

    /// <summary>
    /// Everything the display remembers. Read it under DisplayStandIn.Sync while links are busy.
    /// </summary>
    public sealed class DisplayState
    {
        public const int Baud = 1, ScreenMode = 2, InterChar = 3, CodePage = 4, CommandMode = 5;

        // Identity, as answered to 1D 49 01/02/03/04/05/12/41/42/44 and 1D 49 A8 0C.
        public string Vid = "", Pid = "", Description = "", DotMatrix = "", DeviceName = "";
        public string Firmware = "", FirmwareR = "", Manufacturer = "", Serial = "";

        /// <summary>Lists 1..5 (index 0 unused): baud, screen mode, inter-character set, code page, command mode.</summary>
        public ListSetting[] Lists = Enumerable.Range(0, 6).Select(i => new ListSetting()).ToArray();

        public bool StandbyOn;
        public int StandbySeconds;
        public byte MessageType;
        public byte UpsideDown;
        public MessageLine[] Messages = Enumerable.Range(0, 4).Select(i => new MessageLine()).ToArray();
        public byte[] ForeColor = { 0xFF, 0xFF, 0xFF };   // B, G, R
        public byte[] BackColor = { 0x00, 0x00, 0x00 };   // B, G, R
        public byte AdvSet, AdvSupported;

        // Graphic messages (logos): slots 1.. of 1280 bytes.
        public Dictionary<int, byte[]> Logos = new Dictionary<int, byte[]>();
        public byte LogoScroll, LogoStart, LogoEnd, LogoSeconds, LogoWidth;
        public int ShownLogo;

        // Raw block bytes that no named field covers, kept so a write reads back unchanged.
        public byte[] Lm930Block = new byte[256];
        public byte[] Hp220Other = new byte[60];
        public byte[] LdBlock = new byte[157];
        public byte[] LcmBlock = new byte[116];
        public byte[] Ld380Prefix = Encoding.ASCII.GetBytes("LD380 SET: ");

        /// <summary>The 1D 49 70 code page table: number byte and text.</summary>
        public List<ListEntry> CodePageTable = new List<ListEntry>();
        public byte TempCodePage;

        // Boot loader (firmware update): 256-byte blocks by address.
        public bool BootMode;
        public int BootEntries, EraseCount, IspEndCount;
        public SortedDictionary<int, byte[]> FlashBlocks = new SortedDictionary<int, byte[]>();

        // Font, custom characters / code pages, LM-930 serial flash (1D 49 A0 ...).
        public List<byte[]> FontPages = new List<byte[]>();
        public Dictionary<string, List<byte[]>> CharTables = new Dictionary<string, List<byte[]>>();
        public SortedDictionary<int, byte[]> SpiFlash = new SortedDictionary<int, byte[]>();
        public List<int> SpiErased = new List<int>();
        /// <summary>Font pages announced by 1C CC (0x2000) / 1C CD (0x1000) and not yet started.</summary>
        public int FontArmedPages;
        /// <summary>Last table chosen by 1C BC / 1C BD xx; CharArmed: 7E 3D 81/02 7F came first.</summary>
        public string SelectedTable;
        public bool CharArmed;
        /// <summary>Raw bytes of the last 1D 49 15 03 settings write.</summary>
        public byte[] LcmSetFrame;

        // TD820 media files, by the name the program sent (e.g. "A:\clip.mp4").
        public Dictionary<string, MediaFile> Files = new Dictionary<string, MediaFile>(StringComparer.Ordinal);
        public int PlayListCount, IapCount;

        /// <summary>Display data (text and display commands) as received.</summary>
        public List<byte> Screen = new List<byte>();
        public int Restarts;
        public uint PowerHours = 1234;

        public ListSetting List(int k)
        {
            return Lists[k];
        }

        /// <summary>Combo index of the standby time as the program's list has it: 0 off, 1 one minute, k = (k-1)*5 minutes.</summary>
        public int StandbyIndex
        {
            get
            {
                if (!StandbyOn || StandbySeconds == 0)
                    return 0;
                if (StandbySeconds <= 60)
                    return 1;
                return Math.Min(10, StandbySeconds / 300 + 1);
            }
            set
            {
                StandbyOn = value > 0;
                StandbySeconds = value <= 0 ? 0 : value == 1 ? 60 : (value - 1) * 300;
            }
        }

        /// <summary>Scroll pair as the 1B EE block codes it: 0 both, 1 line 2 only, 2 line 1 only, 3 none.</summary>
        public int ScrollPairCode
        {
            get { return Messages[0].Scroll ? (Messages[1].Scroll ? 0 : 2) : (Messages[1].Scroll ? 1 : 3); }
            set
            {
                Messages[0].Scroll = value == 0 || value == 2;
                Messages[1].Scroll = value == 0 || value == 1;
            }
        }

        /// <summary>Line text fitted to a fixed size, padded with spaces (or zeros when zeroPad).</summary>
        public byte[] LineBytes(int line, int size, bool zeroPad = false)
        {
            byte[] r = new byte[size];
            for (int i = 0; i < size; i++)
                r[i] = zeroPad ? (byte)0 : (byte)0x20;
            byte[] t = Messages[line].Text;
            Array.Copy(t, r, Math.Min(size, t.Length));
            return r;
        }

        // ---- LM930 block (1D 49 EE / EF): 256 bytes, sent after an AA. ----

        /// <summary>The LM930 settings block from the state (layout of Form1.GetSettings/Form1.SetSettings types 9-11).</summary>
        public byte[] BuildLm930Block()
        {
            byte[] b = (byte[])Lm930Block.Clone();
            b[4] = Lists[Baud].Current;
            b[5] = Lists[InterChar].Current;
            b[6] = Lists[CodePage].Current;
            b[7] = Lists[CommandMode].Current;
            b[8] = (byte)(Messages[0].Scroll ? 1 : 0);
            b[9] = (byte)(Messages[1].Scroll ? 1 : 0);
            b[11] = UpsideDown;
            Array.Copy(LineBytes(0, 80, true), 0, b, 16, 80);
            Array.Copy(LineBytes(1, 80, true), 0, b, 96, 80);
            return b;
        }

        public void ApplyLm930Block(byte[] b)
        {
            Lm930Block = (byte[])b.Clone();
            Lists[Baud].Current = b[4];
            Lists[InterChar].Current = b[5];
            Lists[CodePage].Current = b[6];
            Lists[CommandMode].Current = b[7];
            Messages[0].Scroll = b[8] != 0;
            Messages[1].Scroll = b[9] != 0;
            UpsideDown = b[11];
            Messages[0].Text = b.Skip(16).Take(80).ToArray();
            Messages[1].Text = b.Skip(96).Take(80).ToArray();
        }

        // ---- 1B EE block (types 1, 2, 3, 6): 127 bytes of list indexes and two lines. ----

        public byte[] BuildHp220Block()
        {
            byte[] b = new byte[127];
            b[1] = (byte)StandbyIndex;
            b[2] = (byte)Lists[Baud].CurrentIndex;
            b[3] = (byte)ScrollPairCode;
            b[4] = (byte)Lists[CodePage].CurrentIndex;
            b[5] = (byte)Lists[InterChar].CurrentIndex;
            b[6] = (byte)Lists[CommandMode].CurrentIndex;
            Array.Copy(LineBytes(0, 20), 0, b, 7, 20);
            Array.Copy(LineBytes(1, 40), 0, b, 27, 40);
            Array.Copy(Hp220Other, 0, b, 67, Math.Min(60, Hp220Other.Length));
            return b;
        }

        // ---- 1B EC block (type 5): 157 bytes. ----

        public byte[] BuildLdBlock()
        {
            byte[] b = (byte[])LdBlock.Clone();
            b[2] = (byte)Lists[ScreenMode].CurrentIndex;
            b[3] = (byte)((Messages[0].Scroll ? 1 : 0) + (Messages[1].Scroll ? 2 : 0));
            b[4] = (byte)Lists[CodePage].CurrentIndex;
            b[5] = (byte)Lists[Baud].CurrentIndex;
            b[6] = (byte)Lists[CommandMode].CurrentIndex;
            b[7] = (byte)StandbyIndex;
            Array.Copy(LineBytes(0, 40), 0, b, 37, 40);
            Array.Copy(LineBytes(1, 80), 0, b, 77, 80);
            return b;
        }

        // ---- LCM block (type 4, 1D 49 15 02): 116 bytes. ----

        public byte[] BuildLcmBlock()
        {
            byte[] b = (byte[])LcmBlock.Clone();
            b[11] = (byte)(0x33 + Lists[Baud].CurrentIndex);
            b[15] = Lists[CodePage].Current;
            b[16] = (byte)('0' + Lists[CommandMode].CurrentIndex);
            b[17] = (byte)('0' + StandbyIndex);
            Array.Copy(LineBytes(0, 40), 0, b, 34, 40);
            Array.Copy(LineBytes(1, 40), 0, b, 74, 40);
            return b;
        }

        // ---- LD380 block (type 8, 1D 49 15 02 after 00 00): prefix, ASCII digits, AA. ----

        /// <summary>Settings as the LD380 writes them: baud, '0', screen, inter-character, code page, command mode.</summary>
        public byte[] Ld380Digits()
        {
            int cp = Lists[CodePage].CurrentIndex;
            return new byte[]
            {
                (byte)('0' + Lists[Baud].CurrentIndex), (byte)'0',
                (byte)('0' + Lists[ScreenMode].CurrentIndex), (byte)('0' + Lists[InterChar].CurrentIndex),
                (byte)(cp <= 16 ? '0' + cp : 81 + cp), (byte)('0' + Lists[CommandMode].CurrentIndex),
                (byte)'0', (byte)'0', (byte)'0', (byte)'0', (byte)'0'
            };
        }

        public byte[] BuildLd380Block()
        {
            var r = new List<byte>();
            r.AddRange(Ld380Prefix.Take(11));
            while (r.Count < 11)
                r.Add((byte)' ');
            r.AddRange(Ld380Digits());
            r.Add(0xAA);
            return r.ToArray();
        }

        /// <summary>Takes the digits the LD380 settings write carries (after 1D 49 15 03).</summary>
        public void ApplyLd380Digits(byte[] d)
        {
            if (d.Length > 0) Lists[Baud].SetIndex(d[0] - '0');
            if (d.Length > 2) Lists[ScreenMode].SetIndex(d[2] - '0');
            if (d.Length > 3) Lists[InterChar].SetIndex(d[3] - '0');
            if (d.Length > 4) Lists[CodePage].SetIndex(d[4] > 0x40 ? d[4] - 81 : d[4] - '0');
            if (d.Length > 5) Lists[CommandMode].SetIndex(d[5] - '0');
        }

        /// <summary>Flash image of the given size from the received 256-byte blocks (unwritten bytes are fill).</summary>
        public byte[] FlashImage(int size, byte fill = 0xFF)
        {
            byte[] img = new byte[size];
            for (int i = 0; i < size; i++)
                img[i] = fill;
            foreach (var kv in FlashBlocks)
                if (kv.Key >= 0 && kv.Key < size)
                    Array.Copy(kv.Value, 0, img, kv.Key, Math.Min(kv.Value.Length, size - kv.Key));
            return img;
        }

        /// <summary>All pages of a character table joined, or null.</summary>
        public byte[] CharTable(string id)
        {
            List<byte[]> pages;
            return CharTables.TryGetValue(id, out pages) ? pages.SelectMany(p => p).ToArray() : null;
        }

        public byte[] FontImage()
        {
            return FontPages.SelectMany(p => p).ToArray();
        }
    }
}
