// Stand-in for the customer display: device profiles. A profile names a firmware family (the
// firmware type VFD_Setup's CKBuad_Firmware tells from the replies) and gives the state the
// display starts with and the few reply formats that differ by family. Replies themselves are
// always computed from the state (DisplaySession.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Display
{
    /// <summary>How the display answers 1D 49 A8 07 n (welcome message n), per firmware family.</summary>
    public enum MessageFormat
    {
        /// <summary>Type 0: [n][scroll] 80 03 text 80 03 AA.</summary>
        Marker,
        /// <summary>Type 13: [n][scroll] UTF-16LE text 00 AA (two trailing bytes).</summary>
        Utf16TwoTrailing,
        /// <summary>Type 12: [n][scroll] UTF-16LE text AA (one trailing byte).</summary>
        Utf16OneTrailing,
        /// <summary>Type 7: [n][scroll] code-page text AA.</summary>
        CodePageText,
    }

    public sealed class DisplayProfile
    {
        /// <summary>Profile name as given on the command line.</summary>
        public string Name;
        /// <summary>Firmware type VFD_Setup should report for this display (-1 if none).</summary>
        public int FirmwareType;
        /// <summary>True when only a hidden string would make VFD_Setup pick this type.</summary>
        public bool HiddenOnly;
        public string Summary;

        /// <summary>Whether the display answers GetVID (1D 49 01); type 6 displays answer only 1B EE.</summary>
        public bool AnswersGetVid = true;
        /// <summary>Whether the description reply ends with 0xAA (sends type-0 detection down its last branch).</summary>
        public bool DescriptionEndsWithAck = true;
        public MessageFormat MessageFormat = MessageFormat.Marker;
        /// <summary>Type 7: SetMsg is 1D 49 A9 07 n (acked), then scroll byte and text.</summary>
        public bool ShortMessageHeader;
        /// <summary>How many 0xAA the boot loader sends for the erase frame 00 55 AA (LCM960/TD620 wait for 5).</summary>
        public int EraseAcks = 1;

        /// <summary>Fills a fresh state with the display's first values.</summary>
        public Action<DisplayState> Init = s => { };

        public DisplayState CreateState()
        {
            var s = new DisplayState();
            Init(s);
            return s;
        }
    }

    /// <summary>The built-in profiles.</summary>
    public static class Profiles
    {
        /// <summary>
        /// Keys match in any letter case. Each value builds a new DisplayProfile on every call, and
        /// the derived profiles start from a fresh Type0() or Type1(), so changing one profile
        /// leaves the others as they were.
        /// </summary>
        static readonly Dictionary<string, Func<DisplayProfile>> table = new Dictionary<string, Func<DisplayProfile>>(StringComparer.OrdinalIgnoreCase)
        {
            { "type0", Type0 },
            { "n30d", N30D },
            { "fd220", FD220 },
            { "lm930flash", Lm930Flash },
            { "type1", Type1 },
            { "type3", Type3 },
            { "type4", Type4 },
            { "type6", Type6 },
            { "vp550b", VP550B },
            { "cd2000b", CD2000B },
            { "vp800b", VP800B },
            { "vp550mw", VP550MW },
            { "type2", Type2 },
            { "type5", Type5 },
            { "type7", Type7 },
            { "type8", Type8 },
            { "type12", Type12 },
        };

        public static IEnumerable<string> Names
        {
            get { return table.Keys; }
        }

        public static DisplayProfile Get(string name)
        {
            Func<DisplayProfile> f;
            if (!table.TryGetValue(name, out f))
                throw new ArgumentException("unknown profile '" + name + "'; known: " + string.Join(", ", Names));
            return f();
        }

        // ---- helpers ----

        static ListSetting L(byte current, params object[] codeText)
        {
            var l = new ListSetting { Current = current };
            // The arguments come in code, text pairs, and i + 1 < Length drops an odd last item.
            // For example, L(1, 1, "9600", 2, "19200") gives entries 1 "9600" and 2 "19200", with
            // 1 current.
            for (int i = 0; i + 1 < codeText.Length; i += 2)
                l.Entries.Add(new ListEntry(Convert.ToByte(codeText[i]), (string)codeText[i + 1]));
            return l;
        }

        /// <summary>A list whose codes are the item indexes (families that store indexes).</summary>
        static ListSetting Indexed(int current, params string[] texts)
        {
            var l = new ListSetting();
            // The codes are the positions in the list, so Indexed(0, "2x20", "1x20", "2x16") gives
            // codes 0, 1 and 2, with 0 current.
            for (int i = 0; i < texts.Length; i++)
                l.Entries.Add(new ListEntry((byte)i, texts[i]));
            l.Current = (byte)current;
            return l;
        }

        static void Text(DisplayState s, int line, string text, bool scroll, Encoding enc = null)
        {
            s.Messages[line].Text = (enc ?? Encoding.ASCII).GetBytes(text);
            s.Messages[line].Scroll = scroll;
        }

        static readonly string[] BaudTexts = { "9600", "19200", "38400", "57600", "115200" };

        /// <summary>The lists of a 1D 49 A8 family display (codes avoid 0A, 0B, 0D and AA).</summary>
        static void CodedLists(DisplayState s)
        {
            s.Lists[DisplayState.Baud] = L(1, 1, "9600", 2, "19200", 3, "38400", 4, "57600", 5, "115200");
            s.Lists[DisplayState.ScreenMode] = L(1, 1, "2x20 VFD", 2, "1x20 VFD", 3, "2x16 LCD");
            s.Lists[DisplayState.InterChar] = L(0, 0, "USA", 1, "France", 2, "Germany", 3, "U.K.", 4, "Denmark I");
            s.Lists[DisplayState.CodePage] = L(0, 0, "437 USA", 2, "850 Multilingual", 3, "860 Portugal", 16, "1252 Latin 1", 17, "866 Cyrillic");
            s.Lists[DisplayState.CommandMode] = L(0, 0, "EPSON", 1, "CD5220", 2, "DSP800", 3, "UTC/S", 4, "ADM788");
        }

        static void IndexedLists(DisplayState s)
        {
            s.Lists[DisplayState.Baud] = Indexed(0, BaudTexts);
            s.Lists[DisplayState.ScreenMode] = Indexed(0, "2x20", "1x20", "2x16");
            s.Lists[DisplayState.InterChar] = Indexed(0, "USA", "France", "Germany", "U.K.");
            s.Lists[DisplayState.CodePage] = Indexed(0, "PC437", "Katakana", "PC850", "PC860", "PC863", "PC865", "WPC1252");
            s.Lists[DisplayState.CommandMode] = Indexed(0, "EPSON", "CD5220", "DSP800", "UTC/S");
        }

        /// <summary>The 1D 49 70 table (at least three entries so the program needs no "continue" frame).</summary>
        static void CodePageTable(DisplayState s)
        {
            s.CodePageTable = new List<ListEntry>
            {
                new ListEntry(0, "PC437"), new ListEntry(1, "Katakana"), new ListEntry(2, "PC850"),
                new ListEntry(3, "PC860"), new ListEntry(16, "WPC1252"), new ListEntry(17, "PC866"),
            };
            var cp = new ListSetting { Current = 0 };
            // The CodePage list is built from Clone() of each table entry and replaces any
            // CodePage list set earlier, so in Type2, Type4, Type5 and Type8 it overrides the one
            // IndexedLists wrote.
            cp.Entries = s.CodePageTable.Select(e => e.Clone()).ToList();
            s.Lists[DisplayState.CodePage] = cp;
        }

        static void Identity(DisplayState s, string vid, string pid, string desc, string dot, string name, string fw)
        {
            s.Vid = vid;
            s.Pid = pid;
            s.Description = desc;
            s.DotMatrix = dot;
            s.DeviceName = name;
            s.Firmware = fw;
            s.FirmwareR = fw;
            // Every profile reports this same manufacturer and serial, whatever its model.
            s.Manufacturer = "Stand-in Displays";
            s.Serial = "SN00000001";
        }

        static void Common(DisplayState s)
        {
            s.StandbyOn = true;
            s.StandbySeconds = 300;
            Text(s, 0, "WELCOME", false);
            Text(s, 1, "VFD STAND-IN", true);
            s.LogoWidth = 160;
            s.LogoSeconds = 3;
            s.LogoStart = 0;
            s.LogoEnd = 0;
            s.AdvSupported = 0x0F;
            s.AdvSet = 0x01;
        }

        // The visible VID text of the type-0 displays VFD_Setup accepts (Form1.Messages.cs:294).
        const string CaldalioVid = "0 Caldalio Dot matrix --XON/XOFF--";

        // ---- profiles VFD_Setup tells apart without a hidden string ----

        /// <summary>Type 0: description ends with 0xAA.</summary>
        static DisplayProfile Type0()
        {
            return new DisplayProfile
            {
                Name = "type0", FirmwareType = 0,
                Summary = "type 0 (1D 49 A8/A9 lists, 2 welcome lines); description ends in AA",
                Init = s =>
                {
                    Identity(s, CaldalioVid, "PID 0x0200", "USB VFD 2x20", "2x20", "CD5220", "V1.05.00");
                    CodedLists(s);
                    Common(s);
                },
            };
        }

        /// <summary>Type 0 named UD205-FD209-F60A-N30D with firmware 30560: graphic messages and TD820 media.</summary>
        static DisplayProfile N30D()
        {
            var p = Type0();
            p.Name = "n30d";
            p.Summary = "type 0, model UD205-FD209-F60A-N30D, firmware 30560 (logos, media files)";
            // The new Init runs the Type0 Init first and then sets its own fields, so its values
            // win over those from Identity and Common.
            var baseInit = p.Init;
            p.Init = s =>
            {
                baseInit(s);
                s.DeviceName = "UD205-FD209-F60A-N30D";
                s.Firmware = s.FirmwareR = "V3.05.60";
                s.LogoStart = 0;
                s.LogoEnd = 0;
            };
            return p;
        }

        /// <summary>Type 0 named FD220 (graphic messages) reached by the AA description.</summary>
        static DisplayProfile FD220()
        {
            var p = Type0();
            p.Name = "fd220";
            p.Summary = "type 0, model FD220 (graphic messages)";
            var baseInit = p.Init;
            p.Init = s =>
            {
                baseInit(s);
                s.DeviceName = "FD220";
                s.Firmware = s.FirmwareR = "V2.20.00";
            };
            return p;
        }

        /// <summary>Type 0 named LM-930: fonts and code pages go through 1D 49 A0 flash frames.</summary>
        static DisplayProfile Lm930Flash()
        {
            var p = Type0();
            p.Name = "lm930flash";
            p.Summary = "type 0, model LM-930 (font/code page via 1D 49 A0 flash frames)";
            var baseInit = p.Init;
            p.Init = s =>
            {
                baseInit(s);
                s.DeviceName = "LM-930";
            };
            return p;
        }

        /// <summary>Type 1: description without AA, dot-matrix size with digits.</summary>
        static DisplayProfile Type1()
        {
            return new DisplayProfile
            {
                Name = "type1", FirmwareType = 1, DescriptionEndsWithAck = false,
                Summary = "type 1 (1B EE settings block); description without AA, dot matrix \"2x20\"",
                Init = s =>
                {
                    Identity(s, "VFD Stand-in 1", "PID 0x0101", "USB VFD 2x20", "2x20", "VFD2020", "V1.00.00");
                    IndexedLists(s);
                    Common(s);
                },
            };
        }

        /// <summary>Type 3: dot-matrix size without digits, firmware digits 7700.</summary>
        static DisplayProfile Type3()
        {
            var p = Type1();
            p.Name = "type3";
            p.FirmwareType = 3;
            p.Summary = "type 3 (1B EE settings block); dot matrix without digits, firmware 0.77.00";
            var baseInit = p.Init;
            p.Init = s =>
            {
                baseInit(s);
                s.DotMatrix = "VFD";
                s.Firmware = s.FirmwareR = "V0.77.00";
            };
            return p;
        }

        /// <summary>Type 4 (LCM): dot-matrix size without digits, firmware 117000.</summary>
        static DisplayProfile Type4()
        {
            return new DisplayProfile
            {
                Name = "type4", FirmwareType = 4, DescriptionEndsWithAck = false, EraseAcks = 5,
                Summary = "type 4 LCM (1D 49 70 code pages, 116-byte 1D 49 15 block); firmware 1.17.000",
                Init = s =>
                {
                    Identity(s, "LCM Stand-in", "PID 0x0404", "USB LCM", "LCM", "LCM960", "V1.17.000");
                    IndexedLists(s);
                    CodePageTable(s);
                    Common(s);
                },
            };
        }

        /// <summary>Type 6: silent to GetVID, answers 1B EE at 9600.</summary>
        static DisplayProfile Type6()
        {
            var p = Type1();
            p.Name = "type6";
            p.FirmwareType = 6;
            // Type6 keeps all of Type1's state and flags; only the firmware type, the name, the
            // summary and the silence to 1D 49 01 differ.
            p.AnswersGetVid = false;
            p.Summary = "type 6 (no answer to 1D 49 01, 1B EE block only)";
            return p;
        }

        static DisplayProfile Lm930Family(string name, int type, string model, string summary)
        {
            return new DisplayProfile
            {
                Name = name, FirmwareType = type,
                Summary = summary,
                Init = s =>
                {
                    Identity(s, CaldalioVid, "PID 0x0930", "USB LM930", "2x20", model, "V2.05.03");
                    CodedLists(s);
                    Common(s);
                    s.Lm930Block[0] = 0x16;
                    s.Lm930Block[1] = 0x82;
                    // For type 11, the two welcome lines keep the ASCII bytes from Common. Types 9
                    // and 10 replace them with UTF-16BE bytes, so "WELCOME" becomes 14 bytes.
                    if (type != 11)
                    {
                        // Types 9/10 show 4-digit (UTF-16BE) cells.
                        s.Messages[0].Text = Encoding.BigEndianUnicode.GetBytes("WELCOME");
                        s.Messages[1].Text = Encoding.BigEndianUnicode.GetBytes("VFD STAND-IN");
                    }
                },
            };
        }

        static DisplayProfile VP550B()
        {
            return Lm930Family("vp550b", 9, "VP550B", "type 9 (type 0 named VP550B; 1D 49 EE/EF block)");
        }

        static DisplayProfile CD2000B()
        {
            return Lm930Family("cd2000b", 10, "CD-2000B", "type 10 (type 0 named CD-2000B; 1D 49 EE/EF block)");
        }

        static DisplayProfile VP800B()
        {
            return Lm930Family("vp800b", 11, "VP800B", "type 11 (type 0 named VP800B; 1D 49 EE/EF block, 2-digit cells)");
        }

        /// <summary>Type 13: VP-550MW, 4 UTF-16 lines, colours, media list.</summary>
        static DisplayProfile VP550MW()
        {
            return new DisplayProfile
            {
                Name = "vp550mw", FirmwareType = 13, MessageFormat = MessageFormat.Utf16TwoTrailing,
                Summary = "type 13 (type 0 named VP-550MW; 4 UTF-16 lines, colours)",
                Init = s =>
                {
                    Identity(s, CaldalioVid, "PID 0x0550", "USB VP-550MW", "4x20", "VP-550MW", "V1.30.00");
                    s.Lists[DisplayState.Baud] = L(1, 1, "9600", 2, "19200", 3, "38400", 4, "57600", 5, "115200");
                    s.Lists[DisplayState.ScreenMode] = L(1, 1, "1:4x20", 2, "2:2x20");
                    s.Lists[DisplayState.InterChar] = L(0, 0, "16X8", 8, "16x16");
                    s.Lists[DisplayState.CodePage] = L(0, 0, "437 USA", 1, "BIG5", 244, "932 Japan");
                    s.Lists[DisplayState.CommandMode] = L(0, 0, "EPSON", 1, "FLP1");
                    Common(s);
                    for (int i = 0; i < 4; i++)
                        Text(s, i, "LINE " + (i + 1), i == 1, Encoding.Unicode);
                    s.ForeColor = new byte[] { 0x00, 0xFF, 0x00 };
                    s.BackColor = new byte[] { 0x20, 0x10, 0x00 };
                },
            };
        }

        // ---- profiles that only a hidden string selects (usable in-process) ----

        static DisplayProfile Type2()
        {
            var p = Type1();
            p.Name = "type2";
            p.FirmwareType = 2;
            p.HiddenOnly = true;
            p.Summary = "type 2 (1B EE block, 1D 49 70 code pages); needs dot matrix == hidden 48586";
            var baseInit = p.Init;
            p.Init = s =>
            {
                baseInit(s);
                CodePageTable(s);
            };
            return p;
        }

        static DisplayProfile Type5()
        {
            var p = Type1();
            p.Name = "type5";
            p.FirmwareType = 5;
            p.HiddenOnly = true;
            p.Summary = "type 5 (1B EC 157-byte block); needs dot matrix containing hidden 190";
            var baseInit = p.Init;
            p.Init = s =>
            {
                baseInit(s);
                CodePageTable(s);
            };
            return p;
        }

        static DisplayProfile Type7()
        {
            return new DisplayProfile
            {
                Name = "type7", FirmwareType = 7, HiddenOnly = true, ShortMessageHeader = true,
                MessageFormat = MessageFormat.CodePageText,
                Summary = "type 7 (FD220 family, 4 lines); needs a name containing hidden 264",
                Init = s =>
                {
                    Identity(s, CaldalioVid, "PID 0x0220", "USB FD220", "2x20", "FD220", "V2.20.00");
                    CodedLists(s);
                    Common(s);
                    for (int i = 0; i < 4; i++)
                        Text(s, i, "LINE " + (i + 1), false);
                },
            };
        }

        static DisplayProfile Type8()
        {
            return new DisplayProfile
            {
                Name = "type8", FirmwareType = 8, HiddenOnly = true,
                Summary = "type 8 (LD380: 1D 49 70, 1D 49 10, LD380 block, 1C DD messages); needs a name containing hidden 250",
                Init = s =>
                {
                    Identity(s, CaldalioVid, "PID 0x0380", "USB LD380", "2x20", "LD380", "V3.80.00");
                    IndexedLists(s);
                    CodePageTable(s);
                    Common(s);
                    for (int i = 0; i < 4; i++)
                        Text(s, i, "LINE " + (i + 1), false, Encoding.BigEndianUnicode);
                },
            };
        }

        static DisplayProfile Type12()
        {
            return new DisplayProfile
            {
                Name = "type12", FirmwareType = 12, HiddenOnly = true, MessageFormat = MessageFormat.Utf16OneTrailing, EraseAcks = 5,
                Summary = "type 12 (UD205-FDA07 family, UTF-16 lines); needs a name containing hidden 348",
                Init = s =>
                {
                    Identity(s, CaldalioVid, "PID 0x0205", "USB FDA07", "2x20", "UD205-FDA07", "V1.20.00");
                    s.Lists[DisplayState.Baud] = L(1, 1, "9600", 2, "19200", 3, "38400", 4, "57600", 5, "115200");
                    s.Lists[DisplayState.ScreenMode] = L(1, 1, "2x20", 2, "4x20");
                    s.Lists[DisplayState.InterChar] = L(0, 0, "16X8", 8, "16x16");
                    s.Lists[DisplayState.CodePage] = L(0, 0, "437", 1, "BIG5", 244, "949");
                    s.Lists[DisplayState.CommandMode] = L(0, 0, "FLP1", 1, "EPSON");
                    Common(s);
                    for (int i = 0; i < 4; i++)
                        Text(s, i, "LINE " + (i + 1), false, Encoding.Unicode);
                },
            };
        }
    }
}
