/*
 * Helpers for a setup tool that talks to a device over a serial port: number, hex and text
 * conversions, lookups that map model names, code pages and indices to ResourceKeys strings,
 * character-to-byte tables, and serial routines that identify a device and flash firmware.
 * CKBuad_Firmware finds a baud rate that answers, then queries identity strings with CMD packets
 * and decodes each reply through ReadByte2Str into a numeric kind that FirmwareName can label. The
 * three Update routines take a firmware image and send it block by block from the highest address
 * downward, reporting progress through a ref int and closing the CSerial in finally. Several
 * helpers are meant to be used in pairs, such as ENString and DEString, aInt2String and
 * SplitToInts, and ToHexString and ToByteArray, and CP2Num's results are the keys Country2str
 * names.
 */
using VFD_Setup;
using System;
using System.Management;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Data;
using System.Linq;
using ResourceKeys = Resources2.ResourceKeys;

namespace VFD_Setup
{
    /// <summary>
    /// Every member is static and the class holds no fields, so the only state a call touches is
    /// the arrays and CSerial passed in or created inside it.
    /// </summary>
    internal class DeviceToolkit
    {
        /// <summary>
        /// Returns a new array one longer than sT1, with sT2 appended at the end; sT1 is left
        /// unchanged. Because every call copies the whole array, growing an array with repeated
        /// calls costs time proportional to the square of its final length.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string[] Combine(string[] sT1, string sT2)
        {
            // A null input is treated as empty, so the result is a one-element array holding sT2.
            if (sT1 == null)
            {
                return new string[] { sT2 };
            }
            string[] sT = new string[sT1.Length + 1];
            for (var i = 0; i < sT1.Length; i++)
                sT[i] = sT1[i];
            sT[sT1.Length] = sT2;
            return sT;
        }

        /// <summary>
        /// Sorts an N-by-2 array of range strings in place by the start column, then merges
        /// adjacent rows whose ranges touch, and returns the same array. Only the text from index 6
        /// onward is compared, read as a base-26 letter number by SN_Num. Each string must be at
        /// least 6 characters long or Substring throws, and the array needs at least one row and
        /// two columns. Merged-away rows stay in place as pairs of empty strings.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string[,] SNFind(string[,] sData)
        {
            int row = sData.GetLength(0);
            int col = sData.GetLength(1);

            int[,] iData = new int[row, col];
            int iMin = 0;
            int i = SN_Num(sData[0, 0].Substring(6));
            int j = 0;
            Int32 k = 0;
            string tS1;
            string tS2;
            int t1, t2;

            // Converting each start and end once into iData avoids recomputing SN_Num inside the
            // nested loop; from here on iData must be swapped in step with sData.
            for (k = 0; k < row; k++)
            {
                iData[k, 0] = SN_Num(sData[k, 0].Substring(6));
                iData[k, 1] = SN_Num(sData[k, 1].Substring(6));
            }

            tS1 = string.Empty;
            tS2 = string.Empty;
            t1 = 0;
            t2 = 0;

            // This is a selection sort: pass j finds the smallest start among rows j and later and
            // swaps it into row j.
            for (j = 0; j < row; j++)
            {
                i = iData[j, 0];
                iMin = j;
                for (k = j; k < row; k++)
                {
                    // The strict comparison keeps the first row found among equal starts, so ties
                    // don't move.
                    if (i > iData[k, 0])
                    {
                        i = iData[k, 0];
                        iMin = k;
                    }
                }
                // Both columns are swapped together so that each start stays paired with its own
                // end.
                tS1 = sData[j, 0];
                tS2 = sData[j, 1];
                sData[j, 0] = sData[iMin, 0];
                sData[j, 1] = sData[iMin, 1];
                sData[iMin, 0] = tS1;
                sData[iMin, 1] = tS2;

                t1 = iData[j, 0];
                t2 = iData[j, 1];
                iData[j, 0] = iData[iMin, 0];
                iData[j, 1] = iData[iMin, 1];
                iData[iMin, 0] = t1;
                iData[iMin, 1] = t2;

                // A row merges with the row before it when the earlier end plus 1 equals this
                // start. For example, with suffixes AA..AC (0..2) and AD..AF (3..5), row 1 starts
                // at 3 = 2 + 1, so it takes start string AA and row 0 becomes two empty strings
                // with zeros. Because the merged row keeps the earlier start, a chain of touching
                // ranges keeps collapsing into the latest row.
                if (j > 0 && iData[j - 1, 1] + 1 == iData[j, 0])
                {
                    iData[j, 0] = iData[j - 1, 0];
                    sData[j, 0] = sData[j - 1, 0];
                    iData[j - 1, 0] = 0;
                    iData[j - 1, 1] = 0;
                    sData[j - 1, 0] = string.Empty;
                    sData[j - 1, 1] = string.Empty;
                }
            }
            return sData;
        }

        /// <summary>
        /// Reads a string as a base-26 number, most significant letter first, with letters valued
        /// by the char overload. For example, "BC" gives 1 * 26 + 2 = 28, and an empty string gives
        /// 0. Strings of seven or more letters can exceed int.MaxValue and wrap unless the build
        /// turns on overflow checking.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int SN_Num(string tS)
        {
            int tmpI = 0;
            for (int i = 0; i < tS.Length; i++)
            {
                tmpI = tmpI * 26 + SN_Num(tS[i]);
            }
            return tmpI;
        }
        /// <summary>
        /// Maps a or A to 0 through z or Z to 25, ignoring case. Digits and all other characters
        /// count as 0, so "A1" and "AA" give the same value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int SN_Num(char tC)
        {
            if ((tC >= 'a') && (tC <= 'z')) return tC - 'a';
            if ((tC >= 'A') && (tC <= 'Z')) return tC - 'A';
            return 0;
        }
        /// <summary>
        /// Encodes each UTF-16 code unit as its decimal code plus start, followed by the separator
        /// resource 1740. For example, with start 1, "AB" becomes "66" + sep + "67" + sep. DEString
        /// with the same start reverses it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ENString(string sData, int start)
        {
            int iStr;
            string sResult = string.Empty;

            for (int i = 0; i < sData.Length; i++)
            {
                iStr = sData[i];
                sResult += (iStr + start).ToString() + ResourceKeys.GetString(1740);
            }
            return sResult;
        }


        /// <summary>
        /// Splits on separator resource 1740, dropping empty pieces, and turns each number minus
        /// start back into a char. The start must match the one given to ENString. Because ToInt
        /// drops any minus sign, the encoded numbers (code + start) must not be negative for the
        /// text to come back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string DEString(string sData, int start)
        {
            string[] strSp = { ResourceKeys.GetString(1740) };
            var tmpA = sData.Split(strSp,StringSplitOptions.RemoveEmptyEntries);
            int iStr = 0;
            string tStr = string.Empty;
            for (int i = 0; i < tmpA.Length; i++)
            {
                iStr = ToInt(tmpA[i]);
                tStr += ((char)(iStr - start)).ToString();
            }
            return tStr;
        }

        #region 字串轉數值
        /// <summary>
        /// Builds a number from the digit characters alone, skipping everything else, so "-12.5"
        /// gives 125 and "" gives 0. Long digit runs overflow int silently in the default unchecked
        /// context, and a null string throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int ToInt(string T)
        {
            int tmpI1 = 0;
            for (int i = 0; i < T.Length; i++) if (char.IsNumber(T[i])) tmpI1 = tmpI1 * 10 + (T[i] - 48);
            return tmpI1;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int ToInt(bool T) { return T ? 1 : 0; }
        /// <summary>
        /// Subtracts the ASCII code of '0', so the byte 0x37 gives 7. Bytes that are not digits
        /// give values outside 0..9, including negative ones.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int ToInt(byte T) { return T - (Byte)'0'; }
        /// <summary>
        /// Decodes the bytes as ASCII and then applies the same digit-only rule as ToInt(string).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int ToInt(byte[] T) { return ToInt(Encoding.ASCII.GetString(T)); }
        /// <summary>
        /// Applies the digit-only parse of ToInt(string) to each element on its own. A null element
        /// throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int[] ToInt(string[] T)
        {
            int[] TI = new int[T.Length];
            for (int j = 0; j < T.Length; j++)
            {
                TI[j] = 0;
                for (int i = 0; i < T[j].Length; i++) if (char.IsNumber(T[j][i])) TI[j] = TI[j] * 10 + (T[j][i] - 48);
            }
            return TI;
        }
        #endregion

        #region 16進位數
        /// <summary>
        /// Parses hex text into bytes, two characters per byte, high nibble first. For example,
        /// "1A2B" gives { 0x1A, 0x2B }. Characters that are not hex digits are not rejected;
        /// HexDigitValue counts them as 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static byte[] ToByteArray(string HexString)
        {
            // Every occurrence of resource string 1726 is removed before the length is measured,
            // so it never becomes part of a byte.
            HexString = HexString.Replace(ResourceKeys.GetString(1726), "");
            // The array is sized as length rounded up to a whole pair, which allows for the
            // odd-length case below.
            var TNum = new byte[(HexString.Length + 1) / 2];
            // An odd-length input gets resource string 2854 appended so that the last pair has a
            // second character to read.
            if (HexString.Length % 2 == 1) HexString += ResourceKeys.GetString(2854);
            for (var i = 0; i < HexString.Length; i++)
            {
                // The pre-increment ++i reads the second character of the pair, and together with
                // the loop's own i++ the index moves forward two characters per byte. i / 2 is
                // then the byte index.
                TNum[i / 2] = (byte)((HexDigitValue(HexString[i]) << 4) + HexDigitValue(HexString[++i]));
            }
            return TNum;
        }
        /// <summary>
        /// Returns 0..15 for 0-9, A-F and a-f. Any other character returns 0, the same as '0', so a
        /// bad digit cannot be told apart from a zero.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int HexDigitValue(char b)
        {
            switch (b)
            {
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    return b - (Byte)'0';
                case 'A':
                case 'B':
                case 'C':
                case 'D':
                case 'E':
                case 'F':
                    return b - (Byte)'A' + 10;
                case 'a':
                case 'b':
                case 'c':
                case 'd':
                case 'e':
                case 'f':
                    return b - (Byte)'a' + 10;
            }
            return 0;
        }

        /// <summary>
        /// Accumulates base-16 digits left to right, so "1F" gives 31. Non-hex characters still
        /// shift the value as 0 digits, so "1 F" gives 1 * 256 + 0 * 16 + 15 = 271. More than 8
        /// digits overflow int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int ParseHexString(string b)
        {
            var r = 0;
            for (var i = 0; i < b.Length; i++)
                r = r * 16 + HexDigitValue(b[i]);
            return r;
        }

        /// <summary>
        /// Formats the low 8 bits as two uppercase hex characters, so 0x3C gives "3C". For values
        /// above 255 the high nibble is above 15, and negative values give a negative nibble; in
        /// both cases To16S returns 0 and the first character becomes NUL rather than a digit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ToHexS(int b)
        {
            var i = (b >> 4);
            var j = (b & 0xf);
            return ((char)To16S(i)).ToString() + ((char)To16S(j)).ToString();
        }
        /// <summary>
        /// A byte always splits into two nibbles in range, so the result is exactly two uppercase
        /// hex characters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ToHexS(byte b)
        {
            var i = (b >> 4);
            var j = (b & 0xf);
            return ((char)To16S(i)).ToString() + ((char)To16S(j)).ToString();
        }
        /// <summary>
        /// Joins the two-character hex form of each byte with no separator, so { 0x01, 0xAB } gives
        /// "01AB" and an empty array gives "". ToByteArray reads this text back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ToHexString(byte[] b)
        {
            string str = string.Empty;
            for (int i = 0; i < b.Length; i++) str += ToHexS(b[i]);
            return str;
        }
        /// <summary>
        /// Returns the character code of the uppercase hex digit for 0..15. Any other value returns
        /// 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int To16S(int b)
        {
            switch (b)
            {
                default:
                    return 0;
                case 0: case 1: case 2: case 3: case 4: case 5: case 6: case 7: case 8: case 9:
                    return (Byte)'0' + b;
                case 10: case 11: case 12: case 13: case 14: case 15:
                    return (Byte)'A' + b - 10;
            }
        }
        #endregion

        /// <summary>
        /// Writes each number followed by spr, including after the last one, so { 1, 2 } with ","
        /// gives "1,2,". SplitToInts reads this form back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string aInt2String(string spr, int[] iArr)
        {
            string T = string.Empty;
            for (int i = 0; i < iArr.Length; i++) T += iArr[i].ToString() + spr;
            return T;
        }
        /// <summary>
        /// Splits on any of the separators, dropping empty pieces, so the trailing separator that
        /// aInt2String writes creates no extra element. Each piece goes through the digit-only
        /// ToInt, so signs and stray characters are lost.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int[] SplitToInts(string sIn, string[] spr)
        {
            string[] tStrA = sIn.Split(spr, StringSplitOptions.RemoveEmptyEntries);
            int[] tIntA = new int[tStrA.Length];
            for (int i = 0; i < tStrA.Length; i++)
                tIntA[i] = ToInt(tStrA[i]);
            return tIntA;
        }
        /// <summary>
        /// Turns a device reply into text, starting at index start. Each byte is handled by the
        /// first branch that fits, in the order written. Printable bytes become the char with the
        /// same code, while bytes below 0x20 and the byte 0xAA are dropped. For example, { 0x41,
        /// 0x42, 0x43 } gives "ABC" before the final replacements.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ReadByte2Str(byte[] T, bool show = false, int start = 0)
        {
            string str = string.Empty;
            byte[] tC = new byte[1];
            for (int i = start; i < T.Length; i++)
            {
                // An LF at any index but 0 becomes resource string 40866, and the extra i++ also
                // skips the byte after it.
                if (T[i] == 0x0A && i != 0)
                {
                    str += ResourceKeys.GetString(40866);
                    i++;
                }
                else if (show && T[i] == 0x0D && i != 0)
                {
                    // In show mode, a CR that the loop lands on is shown as the hex of the byte
                    // before it, such as "4F" from BitConverter, followed by resource 1746.
                    tC[0] = T[i - 1];
                    str = str + BitConverter.ToString(tC) + ResourceKeys.GetString(1746);
                }
                else if ((i < T.Length - 1) && (T[i + 1] == 0x0D))
                {
                    // A byte that comes right before a CR is dropped together with that CR. When
                    // this branch runs, show mode never sees that CR.
                    i++;
                }
                else if (!(T[i] < 0x20 || T[i] == 0xaa))
                    str += Convert.ToChar(T[i]).ToString();
            }
            // The order of the replacements matters: the first turns resource 42994 into 40866,
            // and the second then turns every 40866, including the new ones, into resource 1486.
            return str.Replace(ResourceKeys.GetString(42994), ResourceKeys.GetString(40866)).Replace(ResourceKeys.GetString(40866), ResourceKeys.GetString(1486));
        }

        /// <summary>
        /// Takes the input four characters at a time and swaps the two 2-character halves, so
        /// "ABCD" becomes "CDAB". The length must be a multiple of 4, or Substring throws on the
        /// last short group.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string Text2Unicode(string InS)
        {
            string tStr = string.Empty;
            for (int i = 0; i < InS.Length; i += 4)
            {
                var tmp = InS.Substring(i, 4);
                tStr += tmp.Substring(2, 2) + tmp.Substring(0, 2);
            }
            return tStr;
        }
        /// <summary>
        /// Maps an exact model name to the name that heads its group, or returns "" when nothing
        /// matches. The comparison is ordinal and case-sensitive, and groups are tried in the order
        /// written. Every returned string is itself a member of its group, so feeding a result back
        /// in returns the same string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string CheckDeviceModel(string strDeviceName)
        {
            string _DeviceName = strDeviceName;
            // This group is matched against ten names, and each one maps to resource 176.
            if (_DeviceName == ResourceKeys.GetString(176) || _DeviceName == ResourceKeys.GetString(43002) || _DeviceName == ResourceKeys.GetString(43016)
                || _DeviceName == ResourceKeys.GetString(22566) || _DeviceName == ResourceKeys.GetString(43030) || _DeviceName == ResourceKeys.GetString(43044)
                || _DeviceName == ResourceKeys.GetString(43058) || _DeviceName == ResourceKeys.GetString(43100) || _DeviceName == ResourceKeys.GetString(43142)
                || _DeviceName == ResourceKeys.GetString(43164))
                return ResourceKeys.GetString(176);
            if (_DeviceName == ResourceKeys.GetString(204) || _DeviceName == ResourceKeys.GetString(43186) || _DeviceName == ResourceKeys.GetString(43200)
                || _DeviceName == ResourceKeys.GetString(43238) || _DeviceName == ResourceKeys.GetString(43272))
                return ResourceKeys.GetString(204);
            if (_DeviceName == ResourceKeys.GetString(190) || _DeviceName == ResourceKeys.GetString(43294) || _DeviceName == ResourceKeys.GetString(43308)
                || _DeviceName == ResourceKeys.GetString(43322) || _DeviceName == ResourceKeys.GetString(43362) || _DeviceName == ResourceKeys.GetString(43402)
                || _DeviceName == ResourceKeys.GetString(43424))
                return ResourceKeys.GetString(190);
            if (_DeviceName == ResourceKeys.GetString(220) || _DeviceName == ResourceKeys.GetString(43446) || _DeviceName == ResourceKeys.GetString(43462)
                || _DeviceName == ResourceKeys.GetString(1934) || _DeviceName == ResourceKeys.GetString(43478) || _DeviceName == ResourceKeys.GetString(43492)
                || _DeviceName == ResourceKeys.GetString(43506) || _DeviceName == ResourceKeys.GetString(43520) || _DeviceName == ResourceKeys.GetString(43556)
                || _DeviceName == ResourceKeys.GetString(43594) || _DeviceName == ResourceKeys.GetString(43632) || _DeviceName == ResourceKeys.GetString(43666)
                || _DeviceName == ResourceKeys.GetString(43698) || _DeviceName == ResourceKeys.GetString(43720) || _DeviceName == ResourceKeys.GetString(43742))
                return ResourceKeys.GetString(220);
            if (_DeviceName == ResourceKeys.GetString(362) || _DeviceName == ResourceKeys.GetString(43764))
                return ResourceKeys.GetString(362);
            if (_DeviceName == ResourceKeys.GetString(236))
                return ResourceKeys.GetString(236);
            if (_DeviceName == ResourceKeys.GetString(320))
                return ResourceKeys.GetString(320);
            if (_DeviceName == ResourceKeys.GetString(43780) || _DeviceName == ResourceKeys.GetString(334))
                return ResourceKeys.GetString(334);
            if (_DeviceName == ResourceKeys.GetString(250))
                return ResourceKeys.GetString(250);
            if (_DeviceName == ResourceKeys.GetString(348))
                return ResourceKeys.GetString(348);
            if (_DeviceName == ResourceKeys.GetString(264) || _DeviceName == ResourceKeys.GetString(43796) || _DeviceName == ResourceKeys.GetString(43812)
                || _DeviceName == ResourceKeys.GetString(43826))
                return ResourceKeys.GetString(264);
            if (_DeviceName == ResourceKeys.GetString(292) || _DeviceName == ResourceKeys.GetString(43842) || _DeviceName == ResourceKeys.GetString(43856)
                || _DeviceName == ResourceKeys.GetString(43872))
                return ResourceKeys.GetString(292);
            if (_DeviceName == ResourceKeys.GetString(278) || _DeviceName == ResourceKeys.GetString(43888))
                return ResourceKeys.GetString(278);
            return "";
        }

        /// <summary>
        /// Like CheckDeviceModel, but it tests whether sName contains each key instead of being
        /// equal to it. A name that contains keys from several groups therefore gets the first
        /// group in the order written, so reordering these lines changes results. Returns "" on no
        /// match and throws on null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ReCheckDeviceModel(string sName)
        {
            if (sName.Contains(ResourceKeys.GetString(176)) || sName.Contains(ResourceKeys.GetString(43002)) || sName.Contains(ResourceKeys.GetString(43016)) || sName.Contains(ResourceKeys.GetString(22566)) || sName.Contains(ResourceKeys.GetString(43030)) || sName.Contains(ResourceKeys.GetString(43044)) || sName.Contains(ResourceKeys.GetString(43904))) return ResourceKeys.GetString(176);
            if (sName.Contains(ResourceKeys.GetString(204))) return ResourceKeys.GetString(204);
            if (sName.Contains(ResourceKeys.GetString(190)) || sName.Contains(ResourceKeys.GetString(43294)) || sName.Contains(ResourceKeys.GetString(43960))) return ResourceKeys.GetString(190);
            if (sName.Contains(ResourceKeys.GetString(220)) || sName.Contains(ResourceKeys.GetString(43462)) || sName.Contains(ResourceKeys.GetString(1934)) || sName.Contains(ResourceKeys.GetString(43492)) || sName.Contains(ResourceKeys.GetString(43478)) || sName.Contains(ResourceKeys.GetString(43446)) || sName.Contains(ResourceKeys.GetString(43308))) return ResourceKeys.GetString(220);
            if (sName.Contains(ResourceKeys.GetString(250))) return ResourceKeys.GetString(250);
            if (sName.Contains(ResourceKeys.GetString(264)) || sName.Contains(ResourceKeys.GetString(43812))) return ResourceKeys.GetString(264);
            if (sName.Contains(ResourceKeys.GetString(278))) return ResourceKeys.GetString(278);
            if (sName.Contains(ResourceKeys.GetString(306)) || sName.Contains(ResourceKeys.GetString(292))) return ResourceKeys.GetString(292);
            // For these keys, the result also depends on whether the name contains resource 22286:
            // with it the first choice is returned, without it the second.
            if (sName.Contains(ResourceKeys.GetString(43992))) return sName.Contains(ResourceKeys.GetString(22286)) ? ResourceKeys.GetString(176) : ResourceKeys.GetString(204);
            if (sName.Contains(ResourceKeys.GetString(44002)) || sName.Contains(ResourceKeys.GetString(44012)) || sName.Contains(ResourceKeys.GetString(44022))) return sName.Contains(ResourceKeys.GetString(22286)) ? ResourceKeys.GetString(190) : ResourceKeys.GetString(220);
            return "";
        }

        /// <summary>
        /// Maps a code-page number to a resource string, and returns "" for any number not listed.
        /// Some code pages share a string: 737 and 1253, 775 and 1257, 857 and 1254, and 862 and
        /// 1255. Every value that Country2Acp can return has a case here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string CheckCountry(int CP)
        {
            string result;
            switch (CP)
            {
                case 437: result = ResourceKeys.GetString(44032); return result;
                case 737: result = ResourceKeys.GetString(44056); return result;
                case 775: result = ResourceKeys.GetString(44070); return result;
                case 850: result = ResourceKeys.GetString(44086); return result;
                case 852: result = ResourceKeys.GetString(44164); return result;
                case 855: result = ResourceKeys.GetString(44216); return result;
                case 857: result = ResourceKeys.GetString(44234); return result;
                case 858: result = ResourceKeys.GetString(44252); return result;
                case 860: result = ResourceKeys.GetString(44294); return result;
                case 861: result = ResourceKeys.GetString(44318); return result;
                case 862: result = ResourceKeys.GetString(44340); return result;
                case 863: result = ResourceKeys.GetString(44356); return result;
                case 864: result = ResourceKeys.GetString(44390); return result;
                case 865: result = ResourceKeys.GetString(44432); return result;
                case 866: result = ResourceKeys.GetString(44448); return result;
                case 874: result = ResourceKeys.GetString(44466); return result;
                case 932: result = ResourceKeys.GetString(44478); return result;
                case 936: result = ResourceKeys.GetString(44498); return result;
                case 949: result = ResourceKeys.GetString(44538); return result;
                case 950: result = ResourceKeys.GetString(44554); return result;
                case 997: result = ResourceKeys.GetString(44596); return result;
                case 1250: result = ResourceKeys.GetString(44614); return result;
                case 1251: result = ResourceKeys.GetString(44650); return result;
                case 1252: result = ResourceKeys.GetString(44670); return result;
                case 1253: result = ResourceKeys.GetString(44056); return result;
                case 1254: result = ResourceKeys.GetString(44234); return result;
                case 1255: result = ResourceKeys.GetString(44340); return result;
                case 1256: result = ResourceKeys.GetString(44722); return result;
                case 1257: result = ResourceKeys.GetString(44070); return result;
                case 1258: result = ResourceKeys.GetString(44738); return result;
                case 9320: result = ResourceKeys.GetString(632); return result;
            }
            result = "";
            return result;
        }
        /// <summary>
        /// Counts LF bytes, and among them those followed directly by 0x0B, and returns true when
        /// the followed count is under 80% of the LF count. For example, 10 LFs with 7 followed
        /// gives 7 &lt; 8, so true; with 8 followed it is false. With no LFs, 0 &lt; 0 is false.
        /// Any exception, such as a null array, gives false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool CheckCodepage0D(byte[] T)
        {
            try
            {
                int LFCount = 0, CRCount = 0;
                // After an LF the index moves past the next byte, and past one more when that byte
                // is 0x0B, so the byte right after an LF is never itself counted as an LF.
                for (var i = 0; i < T.Length; i++) if (T[i] == 0x0A)
                    {
                        i++; LFCount++;
                        // When an LF is the last byte, this read goes past the end of the array
                        // and the catch returns false.
                        if (T[i] == 0x0B)
                        {
                            i++; CRCount++;
                        }
                    }
                return CRCount < (LFCount * 0.8);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Lowercases the name with the current culture and compares it against resource strings,
        /// returning a code-page number or 0 if none match. A null name throws. When there are
        /// several names per code page, they are listed as alternatives within one test.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int Country2Acp(string Country)
        {
            Country = Country.ToLower();
            if (Country == ResourceKeys.GetString(44762)) return 437;
            if (Country == ResourceKeys.GetString(44786)) return 850;
            if (Country == ResourceKeys.GetString(44864) || Country == ResourceKeys.GetString(44880) || Country == ResourceKeys.GetString(44900)
                || Country == ResourceKeys.GetString(44922) || Country == ResourceKeys.GetString(44938) || Country == ResourceKeys.GetString(44958)
                || Country == ResourceKeys.GetString(44976) || Country == ResourceKeys.GetString(44992))
                return 852;
            if (Country == ResourceKeys.GetString(45044)) return 855;
            if (Country == ResourceKeys.GetString(45062) || Country == ResourceKeys.GetString(45092)) return 858;
            if (Country == ResourceKeys.GetString(45134) || Country == ResourceKeys.GetString(45160)) return 863;
            if (Country == ResourceKeys.GetString(45194)) return 864;
            if (Country == ResourceKeys.GetString(45236)) return 865;
            if (Country == ResourceKeys.GetString(45252) || Country == ResourceKeys.GetString(45268) || Country == ResourceKeys.GetString(45302)) return 866;
            if (Country == ResourceKeys.GetString(45320)) return 874;
            if (Country == ResourceKeys.GetString(22314) || Country == ResourceKeys.GetString(45332)) return 932;
            if (Country == ResourceKeys.GetString(45352)) return 936;
            if (Country == ResourceKeys.GetString(22362)) return 949;
            if (Country == ResourceKeys.GetString(45392)) return 950;
            if (Country == ResourceKeys.GetString(45434)) return 997;
            if (Country == ResourceKeys.GetString(45452)) return 1250;
            if (Country == ResourceKeys.GetString(45488)) return 1251;
            if (Country == ResourceKeys.GetString(45508) || Country == ResourceKeys.GetString(45538) || Country == ResourceKeys.GetString(45558)
                || Country == ResourceKeys.GetString(45572) || Country == ResourceKeys.GetString(45594) || Country == ResourceKeys.GetString(45618)
                || Country == ResourceKeys.GetString(45634) || Country == ResourceKeys.GetString(45648) || Country == ResourceKeys.GetString(45666)
                || Country == ResourceKeys.GetString(45684) || Country == ResourceKeys.GetString(45702) || Country == ResourceKeys.GetString(45718)
                || Country == ResourceKeys.GetString(45734) || Country == ResourceKeys.GetString(45752) || Country == ResourceKeys.GetString(45768)
                || Country == ResourceKeys.GetString(45790) || Country == ResourceKeys.GetString(45814) || Country == ResourceKeys.GetString(45828)
                || Country == ResourceKeys.GetString(45846) || Country == ResourceKeys.GetString(45862) || Country == ResourceKeys.GetString(45884)
                || Country == ResourceKeys.GetString(45908) || Country == ResourceKeys.GetString(45922) || Country == ResourceKeys.GetString(45940)
                || Country == ResourceKeys.GetString(45956) || Country == ResourceKeys.GetString(45974))
                return 1252;
            if (Country == ResourceKeys.GetString(46026)) return 1253;
            if (Country == ResourceKeys.GetString(46040)) return 1254;
            if (Country == ResourceKeys.GetString(46058)) return 1255;
            if (Country == ResourceKeys.GetString(46074)) return 1256;
            if (Country == ResourceKeys.GetString(46090) || Country == ResourceKeys.GetString(46110) || Country == ResourceKeys.GetString(46128)
                || Country == ResourceKeys.GetString(46152))
                return 1257;
            if (Country == ResourceKeys.GetString(46168)) return 1258;
            if (Country == ResourceKeys.GetString(22294)) return 9320;
            return 0;
        }

        /// <summary>
        /// Maps a code-page number to a small index, every one of which has its own case in
        /// Country2str. Both 437 and any unlisted value, 9320 among them, give 0, so a 0 result
        /// cannot tell them apart.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int CP2Num(int CP) { switch (CP) { case 437: return 0; case 850: return 2; case 860: return 3; case 863: return 4; case 865: return 5; case 851: return 11; case 853: return 12; case 857: return 13; case 737: return 14; case 1252: return 16; case 866: return 17; case 852: return 18; case 858: return 19; case 874: return 21; case 720: return 32; case 775: return 33; case 855: return 34; case 861: return 35; case 862: return 36; case 864: return 37; case 869: return 38; case 1250: return 45; case 1251: return 46; case 1253: return 47; case 1254: return 48; case 1255: return 49; case 1256: return 50; case 1257: return 51; case 1258: return 52; case 950: return 241; case 936: return 242; case 949: return 243; case 932: return 244; case 997: return 255; } return 0; }

        /// <summary>
        /// Names an index from CP2Num through a resource string. Case 1 uses resource 632, the same
        /// string that CheckCountry returns for 9320. Any index without a named case comes back as
        /// its decimal text.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string Country2str(int CP)
        {
            string result;
            switch (CP)
            {
                case 0: result = ResourceKeys.GetString(31452); return result;
                case 1: result = ResourceKeys.GetString(632); return result;
                case 2: result = ResourceKeys.GetString(31466); return result;
                case 3: result = ResourceKeys.GetString(31480); return result;
                case 4: result = ResourceKeys.GetString(31494); return result;
                case 5: result = ResourceKeys.GetString(31508); return result;
                case 11: result = ResourceKeys.GetString(46192); return result;
                case 12: result = ResourceKeys.GetString(46206); return result;
                case 13: result = ResourceKeys.GetString(46220); return result;
                case 14: result = ResourceKeys.GetString(46234); return result;
                case 16: result = ResourceKeys.GetString(31522); return result;
                case 17: result = ResourceKeys.GetString(31538); return result;
                case 18: result = ResourceKeys.GetString(31552); return result;
                case 19: result = ResourceKeys.GetString(31566); return result;
                case 21: result = ResourceKeys.GetString(46248); return result;
                case 32: result = ResourceKeys.GetString(46262); return result;
                case 33: result = ResourceKeys.GetString(46276); return result;
                case 34: result = ResourceKeys.GetString(46290); return result;
                case 35: result = ResourceKeys.GetString(46304); return result;
                case 36: result = ResourceKeys.GetString(46318); return result;
                case 37: result = ResourceKeys.GetString(46332); return result;
                case 38: result = ResourceKeys.GetString(46346); return result;
                case 45: result = ResourceKeys.GetString(46360); return result;
                case 46: result = ResourceKeys.GetString(46376); return result;
                case 47: result = ResourceKeys.GetString(31580); return result;
                case 48: result = ResourceKeys.GetString(46392); return result;
                case 49: result = ResourceKeys.GetString(31596); return result;
                case 50: result = ResourceKeys.GetString(46408); return result;
                case 51: result = ResourceKeys.GetString(31612); return result;
                case 52: result = ResourceKeys.GetString(31628); return result;
                case 241: result = ResourceKeys.GetString(2518); return result;
                case 242: result = ResourceKeys.GetString(2532); return result;
                case 243: result = ResourceKeys.GetString(2546); return result;
                case 244: result = ResourceKeys.GetString(2560); return result;
                case 255: result = ResourceKeys.GetString(3162); return result;
                // These listed indices return the same decimal text as the fallback after the
                // switch.
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 15:
                case 20:
                case 22:
                case 23:
                case 24:
                case 25:
                case 26:
                case 27:
                case 28:
                case 29:
                case 30:
                case 31:
                case 39:
                case 40:
                case 41:
                case 42:
                case 43:
                case 44:
                    return CP.ToString();
            }
            result = CP.ToString();
            return result;
        }
        /// <summary>
        /// Maps a Unicode character to one byte using the table below, where each listed character
        /// gets one byte from 0x80 to 0xFF. Any character not listed, plain ASCII included, returns
        /// 63, the ASCII code of '?'. The caller has to pass through characters below 0x80 itself
        /// if they should keep their own codes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static byte UnicodeCharToCp858(char lByte)
        {
            // 63 is the fallback that the switch keeps for any character it does not list.
            var tByte = (byte)(63);
            switch (Convert.ToInt32(lByte))
            {
                case 0xc7: tByte = 0x80; break;
                case 0xfc: tByte = 0x81; break;
                case 0xe9: tByte = 0x82; break;
                case 0xe2: tByte = 0x83; break;
                case 0xe4: tByte = 0x84; break;
                case 0xe0: tByte = 0x85; break;
                case 0xe5: tByte = 0x86; break;
                case 0xe7: tByte = 0x87; break;
                case 0xea: tByte = 0x88; break;
                case 0xeb: tByte = 0x89; break;
                case 0xe8: tByte = 0x8A; break;
                case 0xef: tByte = 0x8B; break;
                case 0xee: tByte = 0x8C; break;
                case 0xec: tByte = 0x8D; break;
                case 0xc4: tByte = 0x8E; break;
                case 0xc5: tByte = 0x8F; break;
                case 0xc9: tByte = 0x90; break;
                case 0xe6: tByte = 0x91; break;
                case 0xc6: tByte = 0x92; break;
                case 0xf4: tByte = 0x93; break;
                case 0xf6: tByte = 0x94; break;
                case 0xf2: tByte = 0x95; break;
                case 0xfb: tByte = 0x96; break;
                case 0xf9: tByte = 0x97; break;
                case 0xff: tByte = 0x98; break;
                case 0xd6: tByte = 0x99; break;
                case 0xdc: tByte = 0x9A; break;
                case 0xf8: tByte = 0x9B; break;
                case 0xa3: tByte = 0x9C; break;
                case 0xd8: tByte = 0x9D; break;
                case 0xd7: tByte = 0x9E; break;
                case 0x0192: tByte = 0x9F; break;
                case 0xe1: tByte = 0xA0; break;
                case 0xed: tByte = 0xA1; break;
                case 0xf3: tByte = 0xA2; break;
                case 0xfa: tByte = 0xA3; break;
                case 0xf1: tByte = 0xA4; break;
                case 0xd1: tByte = 0xA5; break;
                case 0xaa: tByte = 0xA6; break;
                case 0xba: tByte = 0xA7; break;
                case 0xbf: tByte = 0xA8; break;
                case 0xae: tByte = 0xA9; break;
                case 0xac: tByte = 0xAA; break;
                case 0xbd: tByte = 0xAB; break;
                case 0xbc: tByte = 0xAC; break;
                case 0xa1: tByte = 0xAD; break;
                case 0xab: tByte = 0xAE; break;
                case 0xbb: tByte = 0xAF; break;
                case 0x2591: tByte = 0xB0; break;
                case 0x2592: tByte = 0xB1; break;
                case 0x2593: tByte = 0xB2; break;
                case 0x2502: tByte = 0xB3; break;
                case 0x2524: tByte = 0xB4; break;
                case 0xc1: tByte = 0xB5; break;
                case 0xc2: tByte = 0xB6; break;
                case 0xc0: tByte = 0xB7; break;
                case 0xa9: tByte = 0xB8; break;
                case 0x2563: tByte = 0xB9; break;
                case 0x2551: tByte = 0xBA; break;
                case 0x2557: tByte = 0xBB; break;
                case 0x255d: tByte = 0xBC; break;
                case 0xa2: tByte = 0xBD; break;
                case 0xa5: tByte = 0xBE; break;
                case 0x2510: tByte = 0xBF; break;
                case 0x2514: tByte = 0xC0; break;
                case 0x2534: tByte = 0xC1; break;
                case 0x252c: tByte = 0xC2; break;
                case 0x251c: tByte = 0xC3; break;
                case 0x2500: tByte = 0xC4; break;
                case 0x253c: tByte = 0xC5; break;
                case 0xe3: tByte = 0xC6; break;
                case 0xc3: tByte = 0xC7; break;
                case 0x255a: tByte = 0xC8; break;
                case 0x2554: tByte = 0xC9; break;
                case 0x2569: tByte = 0xCA; break;
                case 0x2566: tByte = 0xCB; break;
                case 0x2560: tByte = 0xCC; break;
                case 0x2550: tByte = 0xCD; break;
                case 0x256c: tByte = 0xCE; break;
                case 0xa4: tByte = 0xCF; break;
                case 0xf0: tByte = 0xD0; break;
                case 0xd0: tByte = 0xD1; break;
                case 0xca: tByte = 0xD2; break;
                case 0xcb: tByte = 0xD3; break;
                case 0xc8: tByte = 0xD4; break;
                case 0x20ac: tByte = 0xD5; break;
                case 0xcd: tByte = 0xD6; break;
                case 0xce: tByte = 0xD7; break;
                case 0xcf: tByte = 0xD8; break;
                case 0x2518: tByte = 0xD9; break;
                case 0x250c: tByte = 0xDA; break;
                case 0x2588: tByte = 0xDB; break;
                case 0x2584: tByte = 0xDC; break;
                case 0xa6: tByte = 0xDD; break;
                case 0xcc: tByte = 0xDE; break;
                case 0x2580: tByte = 0xDF; break;
                case 0xd3: tByte = 0xE0; break;
                case 0xdf: tByte = 0xE1; break;
                case 0xd4: tByte = 0xE2; break;
                case 0xd2: tByte = 0xE3; break;
                case 0xf5: tByte = 0xE4; break;
                case 0xd5: tByte = 0xE5; break;
                case 0xb5: tByte = 0xE6; break;
                case 0xfe: tByte = 0xE7; break;
                case 0xde: tByte = 0xE8; break;
                case 0xda: tByte = 0xE9; break;
                case 0xdb: tByte = 0xEA; break;
                case 0xd9: tByte = 0xEB; break;
                case 0xfd: tByte = 0xEC; break;
                case 0xdd: tByte = 0xED; break;
                case 0xaf: tByte = 0xEE; break;
                case 0xb4: tByte = 0xEF; break;
                case 0xad: tByte = 0xF0; break;
                case 0xb1: tByte = 0xF1; break;
                case 0x2017: tByte = 0xF2; break;
                case 0xbe: tByte = 0xF3; break;
                case 0xb6: tByte = 0xF4; break;
                case 0xa7: tByte = 0xF5; break;
                case 0xf7: tByte = 0xF6; break;
                case 0xb8: tByte = 0xF7; break;
                case 0xb0: tByte = 0xF8; break;
                case 0xa8: tByte = 0xF9; break;
                case 0xb7: tByte = 0xFA; break;
                case 0xb9: tByte = 0xFB; break;
                case 0xb3: tByte = 0xFC; break;
                case 0xb2: tByte = 0xFD; break;
                case 0x25a0: tByte = 0xFE; break;
                case 0xa0: tByte = 0xFF; break;
            }
            return tByte;
        }

        /// <summary>
        /// Maps the listed 16-bit char values to single bytes, and gives 63 ('?') for anything
        /// else. Two inputs, 0x8173 and 0x81e1, both map to 0xEC, so the mapping cannot be reversed
        /// byte for byte.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static byte toKatakana(char lByte)
        {
            var tByte = (byte)(63);

            switch (Convert.ToInt32(lByte))
            {
                case 0x81a8: tByte = 0x97; break;
                case 0x81a9: tByte = 0x98; break;
                case 0x81aa: tByte = 0x99; break;
                case 0x81ab: tByte = 0x9A; break;
                case 0x817e: tByte = 0x9B; break;
                case 0x8180: tByte = 0x9C; break;
                case 0x817d: tByte = 0x9D; break;
                case 0x8185: tByte = 0x9E; break;
                case 0x8186: tByte = 0x9F; break;
                case 0x81a0: tByte = 0xE0; break;
                case 0x81a1: tByte = 0xE1; break;
                case 0x819b: tByte = 0xE3; break;
                case 0x819c: tByte = 0xE4; break;
                case 0x819e: tByte = 0xE5; break;
                case 0x819f: tByte = 0xE6; break;
                case 0x81a3: tByte = 0xEA; break;
                case 0x8173: tByte = 0xEC; break;
                case 0x8174: tByte = 0xED; break;
                case 0x81a5: tByte = 0xEB; break;
                case 0x81e1: tByte = 0xEC; break;
                case 0x93fa: tByte = 0xF0; break;
                case 0x8c8e: tByte = 0xF1; break;
                case 0x89ce: tByte = 0xF2; break;
                case 0x9085: tByte = 0xF3; break;
                case 0x96d8: tByte = 0xF4; break;
                case 0x8be0: tByte = 0xF5; break;
                case 0x9379: tByte = 0xF6; break;
                case 0x944e: tByte = 0xF7; break;
                case 0x897e: tByte = 0xF8; break;
                case 0x95aa: tByte = 0xF9; break;
                case 0x906c: tByte = 0xFA; break;
                case 0x91e5: tByte = 0xFB; break;
                case 0x9286: tByte = 0xFC; break;
                case 0x8fac: tByte = 0xFD; break;
                case 0x81a7: tByte = 0xFE; break;
                case 0x818e: tByte = 0xFF; break;
            }
            return tByte;
        }

        /// <summary>
        /// Returns true for the listed code points and inclusive ranges, and false for everything
        /// else. The parameter is an int so that code points above 0xFFFF, as in the last ranges,
        /// can be tested. A single UTF-16 char can only reach those ranges after its surrogate pair
        /// is combined.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsRightToLeftChar(int c)
        {
            switch (c)
            {
                case 0x05be:
                case 0x05c0:
                case 0x05c3:
                case 0x05c6:
                    return true;
            }
            if ((c >= 0x05d0 && c <= 0x05f4)
                || c == 0x0608
                || c == 0x060b
                || c == 0x060d
                || (c >= 0x061b && c <= 0x064a)
                || (c >= 0x066d && c <= 0x066f)
                || (c >= 0x0671 && c <= 0x06d5)
                || (c >= 0x06e5 && c <= 0x06e6)
                || (c >= 0x06ee && c <= 0x06ef)
                || (c >= 0x06fa && c <= 0x0710)
                || (c >= 0x0712 && c <= 0x072f)
                || (c >= 0x074d && c <= 0x07a5)
                || (c >= 0x07b1 && c <= 0x07ea)
                || (c >= 0x07f4 && c <= 0x07f5)
                || (c >= 0x07fa && c <= 0x0815)
                || c == 0x081a
                || c == 0x0824
                || c == 0x0828
                || (c >= 0x0830 && c <= 0x0858)
                || (c >= 0x085e && c <= 0x08ac)
                || c == 0x200f
                || c == 0xfb1d
                || (c >= 0xfb1f && c <= 0xfb28)
                || (c >= 0xfb2a && c <= 0xfd3d)
                || (c >= 0xfd50 && c <= 0xfdfc)
                || (c >= 0xfe70 && c <= 0xfefc)      /* Arabic forms */
                || (c >= 0x10800 && c <= 0x1091b)
                || (c >= 0x10920 && c <= 0x10a00)
                || (c >= 0x10a10 && c <= 0x10a33)
                || (c >= 0x10a40 && c <= 0x10b35)
                || (c >= 0x10b40 && c <= 0x10c48)
                || (c >= 0x1ee00 && c <= 0x1eebb)
                )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true for the listed code points (0xE31, 0xE34-0xE3A, 0xE47-0xE4E, 0x5B0-0x5BD
        /// and 0x5BF-0x5C1) and false otherwise.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool CheckCombineWord(int c)
        {
            if (c == 0xe31 ||
                (c >= 0xe34 && c <= 0xe3a) ||
                (c >= 0xe47 && c <= 0xe4e) ||
                c == 0x05bf || c == 0x05c0 || c == 0x05c1 ||
                (c >= 0x05b0 && c <= 0x05bd))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Classifies a pair of values into 0..3. B1 picks the case, and B0 is looked at only when
        /// B1 is 0 or 1. For example, (40, 1) gives 2 and (41, 0) gives 0. B1 = 30 gives 2 for any
        /// B0, and B1 = 238 gives 3 for any B0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int CheckVietnam(int B0, int B1)
        {
            switch (B1)
            {
                case 30: return 2;
                case 1:
                    if (B0 == 40 || B0 == 41 || B0 == 104 || B0 == 105) return 2;
                    return 1;
                case 0:
                    if (B0 == 195 || B0 == 204 || B0 == 210 || B0 == 213 || B0 == 221 || B0 == 227 || B0 == 236 || B0 == 242 || B0 == 245 || B0 == 253) return 3;
                    return 0;
                case 238:
                    return 3;
            }
            return 0;
        }

        /// <summary>
        /// Maps a property index to a resource string. The keys fall in blocks 1-14, 501-505,
        /// 5001-5025, 5501-5515, 1000001-1000004 and 1005001-1005003. Any other index returns its
        /// decimal text, so the result is never empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string TraceProperty(int PropIndex)
        {
            switch (PropIndex)
            {
                case 1: return ResourceKeys.GetString(46424);
                case 2: return ResourceKeys.GetString(46452);
                case 3: return ResourceKeys.GetString(46498);
                case 4: return ResourceKeys.GetString(46538);
                case 5: return ResourceKeys.GetString(46576);
                case 6: return ResourceKeys.GetString(46606);
                case 7: return ResourceKeys.GetString(46640);
                case 8: return ResourceKeys.GetString(46690);
                case 9: return ResourceKeys.GetString(46744);
                case 10: return ResourceKeys.GetString(46768);
                case 11: return ResourceKeys.GetString(46804);
                case 12: return ResourceKeys.GetString(46850);
                case 13: return ResourceKeys.GetString(46882);
                case 14: return ResourceKeys.GetString(46918);
                case 501: return ResourceKeys.GetString(46952);
                case 502: return ResourceKeys.GetString(47000);
                case 503: return ResourceKeys.GetString(47058);
                case 504: return ResourceKeys.GetString(47110);
                case 505: return ResourceKeys.GetString(47174);
                case 5001: return ResourceKeys.GetString(47222);
                case 5002: return ResourceKeys.GetString(47250);
                case 5003: return ResourceKeys.GetString(47268);
                case 5004: return ResourceKeys.GetString(47298);
                case 5005: return ResourceKeys.GetString(47326);
                case 5006: return ResourceKeys.GetString(47348);
                case 5007: return ResourceKeys.GetString(47376);
                case 5008: return ResourceKeys.GetString(47412);
                case 5009: return ResourceKeys.GetString(47442);
                case 5010: return ResourceKeys.GetString(47480);
                case 5011: return ResourceKeys.GetString(47504);
                case 5012: return ResourceKeys.GetString(47534);
                case 5013: return ResourceKeys.GetString(47574);
                case 5014: return ResourceKeys.GetString(47612);
                case 5015: return ResourceKeys.GetString(47638);
                case 5016: return ResourceKeys.GetString(47672);
                case 5017: return ResourceKeys.GetString(47684);
                case 5018: return ResourceKeys.GetString(47714);
                case 5019: return ResourceKeys.GetString(47736);
                case 5020: return ResourceKeys.GetString(47760);
                case 5021: return ResourceKeys.GetString(47786);
                case 5022: return ResourceKeys.GetString(47810);
                case 5023: return ResourceKeys.GetString(47844);
                case 5024: return ResourceKeys.GetString(47864);
                case 5025: return ResourceKeys.GetString(47884);
                case 5501: return ResourceKeys.GetString(47908);
                case 5502: return ResourceKeys.GetString(47928);
                case 5503: return ResourceKeys.GetString(47958);
                case 5504: return ResourceKeys.GetString(47992);
                case 5505: return ResourceKeys.GetString(48024);
                case 5506: return ResourceKeys.GetString(48050);
                case 5507: return ResourceKeys.GetString(48078);
                case 5508: return ResourceKeys.GetString(48104);
                case 5509: return ResourceKeys.GetString(48132);
                case 5510: return ResourceKeys.GetString(48162);
                case 5511: return ResourceKeys.GetString(48194);
                case 5512: return ResourceKeys.GetString(48220);
                case 5513: return ResourceKeys.GetString(48244);
                case 5514: return ResourceKeys.GetString(48266);
                case 5515: return ResourceKeys.GetString(48306);
                case 1000001: return ResourceKeys.GetString(48336);
                case 1000002: return ResourceKeys.GetString(48370);
                case 1000003: return ResourceKeys.GetString(48408);
                case 1000004: return ResourceKeys.GetString(48432);
                case 1005001: return ResourceKeys.GetString(48484);
                case 1005002: return ResourceKeys.GetString(48520);
                case 1005003: return ResourceKeys.GetString(48554);
            }
            return PropIndex.ToString();
        }

        /// <summary>
        /// Flashes Bin in 256-byte blocks, highest address first, and reports through Doing: -2
        /// while getting into boot mode, -1 during the boot handshake, then 0 to 99 per block.
        /// Returns false if the port won't open, the unit doesn't reach boot mode or a block fails
        /// three times. Bin must hold at least 0x80000 bytes; a shorter array throws out of the
        /// copy loop, and the finally block still closes the port.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool UpdateLCM960(byte[] Bin, CSerial serial, string iPort, int iBund, ref int Doing)
        {
            // These byte sequences are fixed packets sent to the device; CHK7702Boot and
            // CHK7712Boot differ only in their first byte.
            var CHK7702Boot = new byte[3] { 0x02, 0x55, 0xAA };
            var CHK7712Boot = new byte[3] { 0x00, 0x55, 0xAA };
            var CHK7712End = new byte[3] { 0x05, 0x55, 0xAA };
            var CK7702Update = new byte[13] { 0x1d, 0x49, 0x80, 0x4c, 0x41, 0x42, 0x41, 0x55, 0x4c, 0x41, 0x42, 0x41, 0x55 };
            bool ok;
            try
            {
                Doing = -2;
                ok = true;
                // The first check is made at a fixed 115200. The caller's iBund is used only to
                // send the update command when the unit does not answer at that speed.
                if (!serial.Open(iPort, 115200)) return false;
                serial.ClearComPortBuff();
                // If the boot check fails, the routine reopens the port at iBund, sends the bytes
                // parsed from resource 24574, and then tries the update packet. Only if that
                // succeeds does it reopen at 115200, wait 2 seconds and check for boot mode again.
                if (!serial.Check_return(CHK7702Boot, 0xAA)) // IF 7702 ON IN 115200
                {
                    serial.Close();
                    serial.Open(iPort, iBund);
                    serial.SendData(ToByteArray(ResourceKeys.GetString(24574)));
                    serial.ClearComPortBuff();
                    // The assignment inside the condition carries the update check's result into ok
                    // for the next step.
                    if (ok = serial.Check_return(CK7702Update, 0xAA))
                    {
                        serial.Close();
                        serial.Open(iPort, 115200);
                        Thread.Sleep(2000);
                        ok = serial.Check_return(CHK7702Boot, 0xAA);
                    }
                }
                Doing = -1;
                // && short-circuits, so this boot packet is only sent while ok is still true.
                ok = ok && serial.Check_return(CHK7712Boot, 0xAA, 5);
                if (!ok) return false;
                // 262 bytes are a 3-byte packet header, a 3-byte address and 256 data bytes. The
                // header is set once because it is the same for every block.
                var TmpBin = new byte[262];
                TmpBin[0] = 0x01;
                TmpBin[1] = 0x55;
                TmpBin[2] = 0xAA;

                // 1984 blocks of 256 bytes are 507,904 bytes, going down from the block at 0x7FF00
                // to the one at 0x4000. Bytes below 0x4000 are never sent.
                for (var i = 0; i < 1984; i++)
                {
                    // j counts failed tries for one block. The block is sent up to three times
                    // before the update gives up.
                    for (var j = 0; ;)
                    {
                        // Shift binds more loosely than subtraction, so the address 0x80000 - 256
                        // * (i + 1) is worked out first. For i = 0 that is 0x7FF00, which stores
                        // bytes 0x07, 0xFF and 0x00.
                        TmpBin[3] = (byte)((0x80000 - 256 * (i + 1) >> 16) & 0xFF);
                        TmpBin[4] = (byte)((0x80000 - 256 * (i + 1) >> 8) & 0xFF);
                        TmpBin[5] = (byte)((0x80000 - 256 * (i + 1) >> 0) & 0xFF);
                        // Copies the 256 image bytes that start at the block's own address into
                        // the packet after the address.
                        for (var k = 0; k < 256; k++) TmpBin[k + 6] = Bin[0x80000 - 256 * (i + 1) + k];
                        if (serial.Check_return(TmpBin, 0xAA))
                        {
                            break;
                        }
                        if (j == 2) return false;
                        j++;
                    }
                    // The last block, i = 1983, gives 99. DoEvents lets the UI handle queued
                    // messages between blocks.
                    Doing = i * 100 / 1984;
                    Application.DoEvents();
                }
                // After the last block, the end packet's reply decides the result.
                return serial.Check_return(CHK7712End, 0xAA);
            }
            finally
            {
                // This also runs after an early return or an exception, so the port is always
                // closed, and Doing reads 0 once the call ends, whether it succeeded or not.
                serial.Close();
                Doing = 0;
            }
        }

        /// <summary>
        /// Flashes a 64 KB image in 256-byte blocks, highest first, with the same progress scheme
        /// as UpdateLCM960: -2 while reaching boot mode, -1 during the handshake, then 0 to 99 per
        /// block. Unlike UpdateLCM960, it works at iBund throughout. It returns false if the port
        /// does not open, boot mode is not reached, or a block fails three times. Bin needs at
        /// least 0x10000 bytes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool UpdateLD960(byte[] Bin, CSerial serial, string iPort, int iBund, ref int Doing)
        {
            var CHK7712Boot = new byte[3] { 0x00, 0x55, 0xAA };
            var CHK7702Boot = new byte[3] { 0x02, 0x55, 0xAA };
            var CHK7712End = new byte[3] { 0x05, 0x55, 0xAA };
            var CK7702Update = new byte[12] { 0x1b, 0xea, 0x4c, 0x41, 0x42, 0x41, 0x55, 0x4c, 0x41, 0x42, 0x41, 0x55 };
            bool ok;
            try
            {
                Doing = -2;
                ok = true;
                // The whole exchange uses the caller's baud rate; there is no switch to a fixed
                // speed.
                if (!serial.Open(iPort, iBund)) return false;
                serial.ClearComPortBuff();
                // If the unit is not in boot mode, the update packet is sent directly and the boot
                // check is repeated after 1 second.
                if (!serial.Check_return(CHK7702Boot, 0xAA))
                {
                    serial.SendData(CK7702Update);
                    Thread.Sleep(1000);
                    ok = serial.Check_return(CHK7702Boot, 0xAA);
                }
                Doing = -1;
                // The second check is skipped when ok is already false.
                ok = ok && serial.Check_return(CHK7712Boot, 0xAA);
                if (!ok) return false;
                var TmpBin = new byte[262];
                TmpBin[0] = 0x01;
                TmpBin[1] = 0x55;
                TmpBin[2] = 0xAA;

                // 240 blocks cover the range from 0xFF00 down to 0x1000. Bytes below 0x1000 are
                // not sent.
                for (var i = 0; i < 240; i++)
                {
                    // The address is always below 0x10000, so its high byte is always 0.
                    TmpBin[3] = (0x00);
                    TmpBin[4] = (byte)((0x10000 - 256 * (i + 1) >> 8) & 0xFF);
                    TmpBin[5] = (byte)((0x10000 - 256 * (i + 1) >> 0) & 0xFF);
                    // The data is copied once per block, before the retry loop, since resending
                    // does not change it.
                    for (var j = 0; j < 256; j++) TmpBin[j + 6] = Bin[0x10000 - 256 * (i + 1) + j];
                    for (var j = 0; ;)
                    {
                        if (serial.Check_return(TmpBin, 0xAA))
                        {
                            break;
                        }
                        if (j == 2) return false;
                        j++;
                    }
                    // Progress reaches 99 at the last block, i = 239.
                    Doing = i * 100 / 240;
                    Application.DoEvents();
                }

                // As in UpdateLCM960, the reply to the end packet decides the result.
                return serial.Check_return(CHK7712End, 0xAA);
            }
            finally
            {
                serial.Close();
                Doing = 0;
            }
        }



        /// <summary>
        /// Flashes an image in 512-byte blocks from 0xFA00 down to 0x0000, reporting -2, then -1,
        /// then 0 to 100 through Doing. The boot check and handshake run at 19200, and iBund is
        /// used only to send the command that restarts the device. It returns false if a port open
        /// fails, the handshake does not end in 0xAA, or any block fails, and there is no retry per
        /// block. Bin needs at least 0xFC00 bytes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool UpdateLD220(byte[] Bin, CSerial serial, string iPort, int iBund, ref int Doing)
        {
            var CK7702Boot = new byte[17] { 0x1B, 0xCC, 0xDD, 0x4C, 0x41, 0x42, 0x41, 0x55, 0x4C, 0x41, 0x42, 0x41, 0x55, 0x05, 0x06, 0x07, 0x08 };
            var T = new byte[1];
            var CKHT7713Boot = new byte[2] { 0x55, 0xAA };
            var CKAT7713Done = new byte[3] { 0x00, 0x55, 0xAA };
            // 519 bytes are a 5-byte header, 512 data bytes and a 2-byte trailer. Header bytes 1-2
            // and 3-4 hold the high and low bytes of the block's first address k and last address
            // k + 0x1FF; for k = 0xFA00 these are FA 00 and FB FF.
            var TmpBin = new byte[519];
            TmpBin[0] = 0x01;
            TmpBin[1] = 0xFA;
            TmpBin[2] = 0x00;
            TmpBin[3] = 0xFB;
            TmpBin[4] = 0xFF;
            // The trailer bytes stay the same for every block, so they are set once.
            TmpBin[517] = 0x55;
            TmpBin[518] = 0xAA;
            try
            {
                Doing = -2;
                // CHECK 7713 IS ON       
                if (!serial.Open(iPort, 19200)) return false;
                // T starts as a fresh array holding 0, so if ReadData stores nothing, T[0] is not
                // 0x55 and the restart path runs.
                serial.SendData(CKHT7713Boot);
                serial.ReadData(ref T, 1, 800);
                // Without the 0x55 reply, the device is sent the restart command at iBund, the
                // bytes parsed from resource 1752 follow, and after a 3-second wait the port is
                // reopened at 19200.
                if (T[0] != 0x55)
                {
                    serial.Close();
                    if (!serial.Open(iPort, iBund)) return false;
                    if (!serial.Check_return(CK7702Boot, 0x9)) return false;
                    serial.SendData(ToByteArray(ResourceKeys.GetString(1752)));
                    serial.Close();
                    Thread.Sleep(3000);
                    if (!serial.Open(iPort, 19200)) return false;
                    serial.ClearComPortBuff();
                }
                Doing = -1;
                // Setting T[0] to 0x55 makes the first pass of the loop send the handshake packet.
                T[0] = 0x55;
                // There are at most two tries: a 0x55 reply causes the packet to be sent again,
                // and 0xAA ends the handshake.
                for (var i = 0; i < 2; i++)
                {
                    if (T[0] == 0x55)
                    {
                        serial.SendData(CKAT7713Done);
                        serial.CheckComPortBuffSize(1, 5000);
                        serial.ReadData(ref T, 1, 800);
                    }
                    else if (T[0] == 0xAA)
                    {
                        break;
                    }
                }
                // Any final reply other than 0xAA, including silence, fails the update.
                if (T[0] != 0xAA) return false;
                // 0xFA00 is 64000, and 125 steps of 512 bring k to exactly 0 at i = 125, so 126
                // blocks are sent.
                var k = 0xFA00;

                for (var i = 0; i <= 125; i++)
                {
                    // Copies the 512 image bytes starting at k into the packet after the header.
                    for (var j = 0; j < 512; j++) TmpBin[j + 5] = Bin[k + j];
                    if (!serial.Check_return(TmpBin, 0xAA)) return false;
                    // The step down is skipped after the last block, so neither k nor the header
                    // bytes go below 0. Subtracting 2 from bytes 1 and 3 matches k dropping by
                    // 0x200.
                    if (i < 125)
                    {
                        k -= 512;
                        TmpBin[1] -= 0x2;
                        TmpBin[3] -= 0x2;
                    }
                    // Progress reaches 100 at the last block, i = 125.
                    Doing = i * 100 / 125;
                    Application.DoEvents();
                }
                // Success here is simply every block having been accepted; no end packet follows.
                return true;
            }
            finally
            {
                serial.Close();
                Doing = 0;
            }

        }



        /// <summary>
        /// Finds a baud rate the device answers on, fills sASetting[0..5] with its reply strings,
        /// and returns a kind code. The code is -1 for no answer or an error, 6 for a unit that
        /// only answers GetSetting_HP220, 7, 8 or 12 for certain name matches, and 0 to 5
        /// otherwise. iBund is updated to the index that answered, and sASetting may be replaced by
        /// a new 6-element array. The port it opens is always closed in finally.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int CKBuad_Firmware(string sCom, string[] sABund, ref int iBund, ref string[] sASetting)
        {
            CSerial serial = new CSerial();
            int iRet = 0;
            try
            {
                // 檢查是否可以連接
                serial.Open(sCom, ToInt(sABund[iBund]));
                serial.ClearComPortBuff();
                // Replacing a short array, which the caller sees through ref, guarantees indexes 0
                // to 5 exist before the writes below.
                if (sASetting.Length < 6)
                {
                    sASetting = null;
                    GC.Collect();
                    sASetting = new string[]{ "", "", "", "", "", "" };
                }
                serial.SendData(CMD.GetVID);
                int iRet1 = 0;
                // At the configured rate, at least 4 bytes must arrive within 500 ms; the other
                // rates below accept 1 byte within 300 ms.
                if (serial.CheckComPortBuffSize(4, 500)) sASetting[0] = ReadByte2Str(serial.TransferComplete(0, 999));
                else
                {
                    serial.Close();
                    // The configured index is skipped, since it has just failed. The first other
                    // rate that answers becomes the new iBund.
                    int iConfigured = iBund;
                    for (int i = 0; i < sABund.Length; i++)
                    {
                        if (i != iConfigured)
                        {
                            serial.Open(sCom, ToInt(sABund[i]));
                            serial.SendData(CMD.GetVID);
                            if (serial.CheckComPortBuffSize(1, 300))
                            {
                                sASetting[0] = ReadByte2Str(serial.TransferComplete(0, 999));
                                iBund = i;
                                break;
                            }
                            serial.Close();
                        }
                        // This runs only when the loop reaches the last index without breaking, so
                        // iRet1 becomes -1 exactly when no rate in the list answered.
                        if (i == sABund.Length - 1) iRet1 = -1;
                    }
                }
                // As a last resort, GetSetting_HP220 is sent at 9600 and then at 19200; any reply
                // is drained and the code is 6.
                if (iRet1 == -1)
                {
                    serial.Close();
                    serial.Open(sCom, 9600);
                    serial.SendData(CMD.GetSetting_HP220);
                    if (serial.CheckComPortBuffSize(1, 300)) { serial.TransferComplete(0, 999); return 6; }
                    serial.Close();
                    // iBund is set to 1 before the 19200 attempt and stays 1 even if that attempt
                    // also fails.
                    iBund = 1;
                    serial.Open(sCom, 19200);
                    serial.SendData(CMD.GetSetting_HP220);
                    if (serial.CheckComPortBuffSize(1, 300)) { serial.TransferComplete(0, 999); return 6; }
                    return -1;
                }
                serial.SendData(CMD.GetPID);
                sASetting[1] = ReadByte2Str(serial.TransferComplete(0, 999));
                // An empty PID reply means no usable device, so the code is -1.
                if (sASetting[1] == "") return -1;
                serial.SendData(CMD.Getdescription);
                // The raw description bytes are kept because their last byte is checked further
                // down.
                byte[] tByte = serial.TransferComplete(0, 999);
                sASetting[2] = ReadByte2Str(tByte);
                serial.SendData(CMD.GetDeviceName);
                serial.SendData(ToByteArray(ResourceKeys.GetString(2338)));
                sASetting[4] = ReadByte2Str(serial.TransferComplete(0, 999)).Replace(ResourceKeys.GetString(2062), "");
                // The checks run in order, and the first one to match picks both the code and the
                // firmware command used.
                if (sASetting[0] == ResourceKeys.GetString(42672))
                {
                    serial.SendData(CMD.GetFirmware);
                    sASetting[5] = ReadByte2Str(serial.TransferComplete(0, 999));
                    iRet = 0;
                }
                else if (sASetting[4].Contains(ResourceKeys.GetString(278)) || sASetting[4].Contains(ResourceKeys.GetString(43812)) || sASetting[4].Contains(ResourceKeys.GetString(236)) || sASetting[4].Contains(ResourceKeys.GetString(320)) || sASetting[4].Contains(ResourceKeys.GetString(334)) || sASetting[4].Contains(ResourceKeys.GetString(362)))
                {
                    iRet = 0;
                    serial.SendData(CMD.GetFirmware_R);
                    sASetting[5] = ReadByte2Str(serial.TransferComplete(0, 999)).Replace(ResourceKeys.GetString(2062), "");
                }
                else if (sASetting[4].Contains(ResourceKeys.GetString(264)))
                {
                    iRet = 7;
                    serial.SendData(CMD.GetFirmware_R);
                    sASetting[5] = ReadByte2Str(serial.TransferComplete(0, 999)).Replace(ResourceKeys.GetString(2062), "");
                }
                else if (sASetting[4].Contains(ResourceKeys.GetString(250)))
                {
                    iRet = 8;
                    serial.SendData(CMD.GetFirmware_R);
                    sASetting[5] = ReadByte2Str(serial.TransferComplete(0, 999)).Replace(ResourceKeys.GetString(2062), "");
                }
                else if (sASetting[4].Contains(ResourceKeys.GetString(348)))
                {
                    iRet = 12;
                    serial.SendData(CMD.GetFirmware_R);
                    sASetting[5] = ReadByte2Str(serial.TransferComplete(0, 999)).Replace(ResourceKeys.GetString(2062), "");
                }
                else if (tByte.Length > 1 && tByte[tByte.Length - 1] != 0xAA)
                {
                    // This branch is reached only when the description reply is longer than one
                    // byte and does not end in 0xAA. The dot-matrix size gives 2 if it equals
                    // resource 48586, and 1 otherwise.
                    serial.SendData(CMD.GetDotMatrixSize);
                    sASetting[3] = ReadByte2Str(serial.TransferComplete(0, 999));
                    iRet = (sASetting[3] == ResourceKeys.GetString(48586)) ? 2 : 1;
                    // The firmware is queried only when the size text has no digits or starts with
                    // resource 22286.
                    if (ToInt(sASetting[3]) == 0 || ((sASetting[3].Length > 2) && (sASetting[3].Substring(0, 2) == ResourceKeys.GetString(22286))))
                    {
                        serial.SendData(CMD.GetFirmware);
                        sASetting[5] = ReadByte2Str(serial.TransferComplete(0, 999));
                        int iTemp = ToInt(sASetting[5]);
                        // ToInt keeps only digits, so a firmware text such as "7.700" counts as
                        // 7700 and gives 3.
                        if (iTemp == 7700) iRet = 3;
                        else if (sASetting[3].Contains(ResourceKeys.GetString(22566))) iRet = 1;
                        else if (sASetting[3].Contains(ResourceKeys.GetString(190))) iRet = 5;
                        else switch (iTemp)
                            {
                                // These firmware numbers give 4. Any other number keeps the 1 or 2
                                // chosen from the size.
                                case 117000: case 118000: case 123000: case 127100: case 131000: case 141000: case 627000: case 657300:
                                    iRet = 4; break;
                            }
                    }
                }
                else
                {
                    // When the description ends in 0xAA, the firmware text is still read, but the
                    // code stays 0.
                    serial.SendData(CMD.GetFirmware);
                    serial.CheckComPortBuffSize(4, 1000);
                    sASetting[5] = ReadByte2Str(serial.TransferComplete(0, 999));
                }

                return iRet;
            }
            catch
            {
                // Any exception during the exchange gives -1; finally still closes the port.
                return -1;
            }
            finally
            {
                serial.Close();
            }
        }

        /// <summary>
        /// Turns a code from CKBuad_Firmware into a resource string for -1 through 7. Any other
        /// value, such as 8 or 12, gives an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string FirmwareName(int iFirmware)
        {
            string str = string.Empty;
            if (iFirmware == -1) str = ResourceKeys.GetString(1914);
            else if (iFirmware == 0) str = ResourceKeys.GetString(48600);
            else if (iFirmware == 1) str = ResourceKeys.GetString(48624);
            else if (iFirmware == 2) str = ResourceKeys.GetString(48650);
            else if (iFirmware == 3) str = ResourceKeys.GetString(48676);
            else if (iFirmware == 4) str = ResourceKeys.GetString(48702);
            else if (iFirmware == 5) str = ResourceKeys.GetString(48728);
            else if (iFirmware == 6) str = ResourceKeys.GetString(48754);
            else if (iFirmware == 7) str = ResourceKeys.GetString(48780);
            return str;
        }

        /// <summary>
        /// Asks the device for its code-page list and reads replies until the end byte 0x0B arrives
        /// or 2 seconds pass with nothing. It returns the entry texts and puts the entry numbers
        /// into iCodePageList. Each entry is one number byte, then text up to CR, then text up to
        /// LF (more entries follow) or 0x0B (last entry). iCodePageList is set to null first, so it
        /// stays null when no entry is read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string[] GetCodepage_1D4970(CSerial serial, ref int[] iCodePageList)
        {
            serial.SendData(CMD.Ask_Codepage);
            var FirstTime = true;
            byte B0 = 0;
            string S0 = string.Empty;
            string ST0 = string.Empty;
            string[] sT;
            byte[] tBA;
            var LFCount = 0;
            var iStep = 0;

            // iStep 0 reads the number byte, 1 collects text up to CR, 2 collects text up to LF or
            // 0x0B, and 4 means the list has ended.
            while (iStep != 4)
            {
                if (!serial.CheckComPortBuffSize(1, 2000)) break;
                var bT = serial.TransferComplete(0, 999);
                // LFCount is never changed and stays 0, so this test runs on each chunk until
                // FirstTime turns false. It turns false once a chunk holds more than one entry:
                // more than 2 LFs if the chunk starts with an LF, more than 1 otherwise.
                if (LFCount == 0 && FirstTime)
                {
                    int LFCount1 = 0;
                    for (var i = 0; i < bT.Length; i++) LFCount1 += bT[i] == 0x0A ? 1 : 0;
                    if ((bT[0] == 0x0A && LFCount1 > 2) || (bT[0] != 0x0A && LFCount1 > 1))
                        FirstTime = false;
                }
                string iA = string.Empty;
                for (int i = 0; i < bT.Length; i++)
                {
                    B0 = bT[i];
                    // The number byte is formatted with resource 25504 and stored in S0 with
                    // separator 1740. S0 is read back below as hex, one byte per entry.
                    if (iStep == 0)
                    {
                        S0 += string.Format(ResourceKeys.GetString(25504), B0) + ResourceKeys.GetString(1740);
                        iStep++;
                        iA = string.Empty;
                        continue;
                    }
                    // The text before CR is kept in iA; the CR itself only moves the step on.
                    if (iStep == 1)
                    {
                        iStep = (B0 == 0x0D) ? 2 : 1;
                        if (iStep == 1) iA += Convert.ToChar(B0);
                    }
                    else if (iStep == 2)
                    {
                        // Text in step 2 goes straight into ST0. At the line end, a non-empty iA
                        // that is not resource 1726 is added after it, wrapped in resources 27676
                        // and 24730.
                        if (B0 == 0x0A || B0 == 0x0B)
                        {
                            if (iA.Length > 0 && iA != ResourceKeys.GetString(1726)) ST0 += ResourceKeys.GetString(27676) + iA + ResourceKeys.GetString(24730);
                            // After 0x0B the step is 4 and none of the branches match, so any
                            // bytes left in the chunk are ignored and the while loop ends.
                            if (B0 == 0x0B) iStep = 4; else
                            {
                                iStep = 0; ST0 += ResourceKeys.GetString(1740);
                                // While entries still arrive one at a time, and nothing more is
                                // waiting, the bytes from resource 1752 are sent to move on to the
                                // next entry.
                                if (FirstTime && B0 == 0x0A && serial.BytesToRead < 1) serial.SendData(ToByteArray(ResourceKeys.GetString(1752)));
                            }
                            continue;
                        }
                        else
                        {
                            ST0 += Convert.ToChar(B0);
                        }
                    }
                }
            }
            // Entries are separated by resource 1740, the same separator appended after each LF
            // above.
            sT = new string[] { ResourceKeys.GetString(1740), };
            iCodePageList = null;
            tBA = ToByteArray(S0.Replace(ResourceKeys.GetString(1740), ""));
            if (tBA.Length != 0)
            {
                iCodePageList = new int[tBA.Length];
                iCodePageList[0] = tBA[0];
                // A number byte of 0 in any entry but the first is replaced by that entry's
                // position. For example, numbers { 5, 0, 7 } give { 5, 1, 7 }.
                for (int i = 1; i < tBA.Length; i++) iCodePageList[i] = tBA[i] == 0 ? i : tBA[i];
            }
            // Resource 1726 is removed before splitting and empty pieces are dropped, so the text
            // list can end up shorter than iCodePageList.
            return ST0.Replace(ResourceKeys.GetString(1726), "").Split(sT, StringSplitOptions.RemoveEmptyEntries);
        }



        /// <summary>
        /// Waits about TimeOut milliseconds by sleeping 2 ms at a time and running DoEvents between
        /// sleeps, so window messages keep being handled during the wait. It goes by DateTime.Now,
        /// so a zero or negative TimeOut still runs one 2 ms pass, and a change to the system clock
        /// lengthens or shortens the wait.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Sleep_ms(int TimeOut)
        {
            DateTime dT = DateTime.Now.AddMilliseconds(TimeOut);
            do
            {
                Thread.Sleep(2);
                Application.DoEvents();
            } while (DateTime.Now < dT);
        }
    }
}
