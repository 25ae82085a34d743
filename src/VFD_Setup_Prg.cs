/*
 * Runs a setup form and supplies static helpers that read and write device settings under
 * HKLM\SYSTEM\CurrentControlSet\services\class\<device>, and that find serial COM ports in two
 * ways: through WMI Win32_PnPEntity queries and by walking the Enum\USB and
 * HARDWARE\DEVICEMAP\SERIALCOMM registry keys. The helpers share no state; each one opens and
 * closes its own registry keys or WMI searcher. Most of them catch every exception and return a
 * fixed value ("STR_NO", false, 0, an empty string or null), so callers must check the result
 * rather than expect an exception. The PnP port lists are built as '!'-separated text and split at
 * the end, and the ID/port pair lists are returned as ';'-separated text for the caller to split.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Management;

namespace VFD_Setup
{
    static class Program
    {
        /// <summary>
        /// 해당 응용 프로그램의 주 진입점입니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Only the first command-line argument reaches Form1. Any further arguments are
            // ignored, and with no arguments the form gets an empty string.
            if (args.Length == 0) Application.Run(new Form1(""));
            else Application.Run(new Form1(args[0].ToString()));
        }

    }

    /// <summary>
    /// Has no fields, so every call reads the live registry or PnP state again.
    /// </summary>
    class OPOSReg
    {
        // 레지스트리를 ReadOnly 모드로 열기
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetDeviceReg(string DeviceName, string Reference)
        {
            try
            {
                // DeviceName is appended as given, so a value that contains backslashes reaches
                // deeper subkeys.
                string sDeviceReg = "SYSTEM\\CurrentControlSet\\services\\class\\" + DeviceName;
                RegistryKey Key = Registry.LocalMachine.OpenSubKey(sDeviceReg);
                if (Key != null)
                {
                    // A missing value makes GetValue return null, so null is returned and not
                    // "STR_NO". A value that is not a string makes the cast throw, and the catch
                    // then returns "STR_NO".
                    string no = (string)Key.GetValue(Reference);
                    Key.Close();
                    if (no == "") return ("STR_NO");
                    else return (no);
                }
                return ("STR_NO");
            }
            catch
            {
                // Every failure, including a lack of access, gives the same "STR_NO" as a missing
                // key, so the caller cannot tell them apart.
                return ("STR_NO");
            }
        }

        //지정된 경로에 레지스트리 Key가 없으면 생성
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetDeviceReg(string DeviceName, string Reference, string SetValue)
        {
            try
            {
                string sDeviceReg = "SYSTEM\\CurrentControlSet\\services\\class\\" + DeviceName;
                // The key is opened writable, which needs write rights on HKLM. Without them the
                // call throws and the catch returns false.
                RegistryKey Key = Registry.LocalMachine.OpenSubKey(sDeviceReg, true);
                if (Key == null)
                {
                    // CreateSubKey builds every missing level of the path. Its handle is closed at
                    // once and the key is then reopened writable through the same path as an
                    // existing key.
                    Registry.LocalMachine.CreateSubKey(sDeviceReg).Close();
                    Key = Registry.LocalMachine.OpenSubKey(sDeviceReg, true);
                }
                if (Key != null)
                {
                    // Stores a string value and overwrites any value of the same name.
                    Key.SetValue(Reference, SetValue);
                    Key.Close();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        //지정된 Reference들 한꺼번에 쓰기
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetDeviceReg(string DeviceName, string[] Reference, string[] SetValue)
        {
            try
            {
                string sDeviceReg = "SYSTEM\\CurrentControlSet\\services\\class\\" + DeviceName;
                RegistryKey Key = Registry.LocalMachine.OpenSubKey(sDeviceReg, true);
                if (Key == null)
                {
                    Registry.LocalMachine.CreateSubKey(sDeviceReg).Close();
                    Key = Registry.LocalMachine.OpenSubKey(sDeviceReg, true);
                }
                if (Key != null)
                {
                    // Names and values are paired by index. An empty Reference writes nothing and
                    // still returns true. A SetValue array shorter than Reference throws partway
                    // through, so the method returns false while the values already written stay
                    // in place.
                    for (int i = 0; i < Reference.Length; i++) Key.SetValue(Reference[i], SetValue[i]);
                    Key.Close();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int Protection()
        {
            string sDeviceReg = "SYSTEM\\CurrentControlSet\\control";
            RegistryKey Key = Registry.LocalMachine.OpenSubKey(sDeviceReg);

            if (Key == null)
            {
                Registry.ClassesRoot.CreateSubKey(sDeviceReg);
            }

            Key.SetValue("WPPRecorderLevel", "00000003");
            Key.Close();

            return 0;
        }

        //[Serial] VID/PID로 연결된 USB Serial 드라이버 수 확인
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int USBDriverNum(string sVidPid)
        {
            try
            {
                // Expects sVidPid of at least 8 characters with the VID first and the PID last,
                // e.g. "1234;5678" names the key "VID_1234&PID_5678"; shorter input throws and
                // gives 0.
                string DevReg = @"SYSTEM\CurrentControlSet\Enum\USB\VID_" + sVidPid.Substring(0,4) + "&PID_" + sVidPid.Substring(sVidPid.Length-4,4);
                // The key is named by VID and PID, and each of its subkeys is one device instance,
                // so the result is the number of instance subkeys. A missing key gives 0.
                RegistryKey Key = Registry.LocalMachine.OpenSubKey(DevReg);
                if(Key!=null)
                {
                    int num = Key.GetSubKeyNames().Length;
                    Key.Close();
                    return num;
                }
                return 0;
            }
            catch
            {
                return 0;
            }
        }

        //[Serial] VID/PID로 연결된 USB Serial 드라이버 정보 얻기
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void USBPortInfo(string sVidPid, int index, ref string SerialNum, ref string PortNum)
        {
            try
            {
                // Builds the same key as USBDriverNum, so index is expected to run from 0 to that
                // count minus one. An index out of range throws, is caught, and leaves SerialNum
                // and PortNum with the values the caller passed in.
                string DevReg = @"SYSTEM\CurrentControlSet\Enum\USB\VID_" + sVidPid.Substring(0, 4) + "&PID_" + sVidPid.Substring(sVidPid.Length - 4, 4);
                RegistryKey Key = Registry.LocalMachine.OpenSubKey(DevReg);
                if (Key != null)
                {
                    // Uses the order that GetSubKeyNames returns. The instance subkey name is what
                    // is passed back as SerialNum.
                    SerialNum = Key.GetSubKeyNames()[index];
                    Key.Close();
                    Key = Registry.LocalMachine.OpenSubKey(DevReg + "\\" + SerialNum + "\\Device Parameters");
                    if (Key != null)
                    {
                        // If the instance has no PortName value, GetValue returns null, so PortNum
                        // becomes null rather than empty.
                        PortNum = (string)Key.GetValue("PortName");
                        Key.Close();
                    }
                    else
                        PortNum = String.Empty;
                }
                else
                    SerialNum = PortNum = String.Empty;
            }
            catch
            {
            }
        }
        
        //[Serial] Virtual COM Port가 만들어진 Last Port 번호 확인하기
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int CheckConnectedPort(string Port)
        {
            // Each value in this key maps a serial device name to its COM name, so only the value
            // data is compared with Port.
            string DevReg = @"HARDWARE\DEVICEMAP\SERIALCOMM";
            try
            {
                RegistryKey Key = Registry.LocalMachine.OpenSubKey(DevReg);
                if (Key != null)
                {
                    string[] PortNames = Key.GetValueNames();
                    for (int i = 0; i < PortNames.Length; i++)
                    {
                        string str = (string)Key.GetValue(PortNames[i]);
                        // An exact, case-sensitive match on the port text, such as "COM12".
                        if (str == Port)
                        {
                            Key.Close();
                            // Drops the first three characters, so "COM12" gives 12. Data that is
                            // not a number after those three characters makes the conversion
                            // throw, and the catch gives 0.
                            return Convert.ToInt32(str.Substring(3));
                        }
                    }
                    Key.Close();
                }
                return 0;
            }
            catch
            {
                return 0;
            }
        }

        //[Serial] OPOS 드라이버에서 사용 중인 Port명 가져오기
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string[] GetPortName()
        {
            // Each entry is ended by '!', and the text is split on that character at the end.
            string[] StringSeparator = { "!" };
            string pinfstr = string.Empty;
            try
            {
                // Queries every PnP entity, then keeps only those whose Name contains "(COM".
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity");
                ManagementObjectCollection ports = searcher.Get();
                foreach (ManagementObject port in ports)
                {
                    try
                    {
                        // An entity with no Name throws here, and the inner catch skips it without
                        // affecting the other entities.
                        string name = port.Properties["Name"].Value.ToString();
                        string desc = string.Empty;

                        if (name.Contains("(COM"))
                        {
                            try
                            {
                                string sdesc = port.Properties["PNPDeviceID"].Value.ToString().ToUpper();

                                // Both checks are plain substring tests on the uppercased ID. An
                                // ID with both "VID" and "MI" is tagged "(CDC)", and one with "MI"
                                // but no "VID" is left out.
                                if (sdesc.Contains("VID") && sdesc.Contains("MI"))
                                    desc = "(CDC)";
                                else if (sdesc.Contains("MI"))
                                {
                                    continue;
                                }
                            }
                            catch
                            {
                            }

                            int IndexStart = name.IndexOf("(COM");
                            string pinf = name.Substring(IndexStart + 1);
                            // For example, "USB Serial Device (COM5)" gives pinf "COM5)", and the
                            // entry becomes "COM5-USB Serial Device" plus desc. IndexStart - 1
                            // drops the space before "(". A name that starts with "(COM" makes the
                            // Substring throw, so that entity is skipped.
                            pinfstr += pinf.Substring(0, pinf.Length - 1) + "-" + name.Substring(0, IndexStart - 1) + desc + "!";
                        }
                    }
                    catch
                    {
                    }
                }
                searcher.Dispose();
            }
            catch
            {
                ;
            }
            // RemoveEmptyEntries means an empty array comes back both when no port matches and
            // when the query fails.
            return pinfstr.Split(StringSeparator, StringSplitOptions.RemoveEmptyEntries);
        }

        //[Serial] PNP 정보에서 Port명과 번호 가져오기
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string[] GetPortInf()
        {
            string[] StringSeparator = { "!" };
            string pinfstr = string.Empty;
            // numstr collects each port name in the same order as pinfstr, so after splitting, the
            // two arrays line up index by index.
            string numstr = string.Empty;
            try
            {

                SelectQuery query = new SelectQuery(@"Select * From Win32_PnPEntity");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
                ManagementObjectCollection ports = searcher.Get();
                foreach (ManagementBaseObject port in ports)
                {
                    try
                    {
                        // Entities without a Name are skipped explicitly here instead of through
                        // the catch.
                        if (port.Properties["Name"].Value == null) continue;
                        string name = port.Properties["Name"].Value.ToString();
                        string pInf = string.Empty;
                        string sCdc = string.Empty;
                        string sPnpdID = string.Empty;
                        string sslot = string.Empty;

                        if (name.Contains("(COM"))
                        {
                            try
                            {
                                // If the ID is null, or any Substring below runs past the end, the
                                // catch keeps the entry. Its ID part is then whatever sPnpdID held
                                // at that point: empty, or the full uppercased ID.
                                sPnpdID = port.Properties["PNPDeviceID"].Value.ToString().ToUpper();
                                if (sPnpdID.Contains("VID"))
                                {
                                    // "MI" is matched anywhere in the ID, not only as an "MI_"
                                    // field.
                                    if (sPnpdID.Contains("MI")) sCdc = "(CDC)";
                                    // The slot text starts 9 characters past "PID", which skips
                                    // the "PID_xxxx" field and the character after it, so for a
                                    // plain device the slot is the instance's serial.
                                    sslot = sPnpdID.Substring(sPnpdID.IndexOf("PID") + 9);
                                    // A PnP ID whose tail holds "MI_" is an interface of a
                                    // composite device, so its slot collapses to "0"; the slot is
                                    // then padded or cut to exactly 8 characters, e.g. "12"
                                    // becomes "12000000" and "ABCDEFGHIJ" becomes "ABCDEFGH".
                                    sslot = (sslot.Contains("MI_") ? "0" : sslot).PadRight(8, '0').Substring(0, 8);
                                    // Builds "VVVV;PPPP#slot" from the 4 characters after "VID_"
                                    // and the 4 after "PID_", e.g. "USB\VID_1234&PID_5678&MI_00\12"
                                    // gives "1234;5678#00000000"; the readers take the text before
                                    // '#', then 8 characters, one separator and the port.
                                    sPnpdID = sPnpdID.Substring(sPnpdID.IndexOf("VID") + 4, 4) + ";" + sPnpdID.Substring(sPnpdID.IndexOf("PID") + 4, 4) + "#" + sslot;
                                }
                                else
                                {
                                    // A non-USB entry that still carries "MI" is dropped from the
                                    // list; any other non-USB COM port is kept under the ID
                                    // "NotUSB" with an empty slot.
                                    if (sPnpdID.Contains("MI")) continue;
                                    else sPnpdID = "NotUSB#00000000";
                                }
                            }
                            catch
                            {
                            }

                            // Splits the name the same way as GetPortName, dropping the space
                            // before "(" and the closing ")".
                            int IndexStart = name.IndexOf("(COM");
                            

                            string pinfs = name.Substring(IndexStart + 1);
                            pinfs = pinfs.Substring(0, pinfs.Length - 1);
                            // Each entry has the form ID#slot$COMn-Name, with "(CDC)" added when
                            // it applies. For example: "1234;5678#00000000$COM5-USB Serial
                            // Device(CDC)".
                            pinfstr += sPnpdID + "$" + pinfs + "-" + name.Substring(0, IndexStart - 1) + sCdc + "!";
                            // Both strings are built only after every Substring above has
                            // succeeded, so an exception never adds to one list without the other.
                            numstr += pinfs + "!";
                        }
                    }
                    catch
                    {
                    }
                }
                searcher.Dispose();
                string[] str = pinfstr.Split(StringSeparator, StringSplitOptions.RemoveEmptyEntries);
                // pnum holds the integers that DeviceToolkit.ToInt returns for the port names. The
                // sort below uses them as keys and expects them to line up with str.
                int[] pnum = DeviceToolkit.ToInt(numstr.Split(StringSeparator, StringSplitOptions.RemoveEmptyEntries));

                // Each pass i bubbles the smallest remaining key from the end to position i and
                // swaps str entries in step. For keys [5,3,1]: pass 0 gives [5,1,3] and then
                // [1,5,3], and pass 1 gives [1,3,5]. Equal keys keep their order.
                for (int i = 0; i < pnum.Length; i++)
                {
                    for (int j = pnum.Length - 1; j > i; j--)
                        if (pnum[j] < pnum[j - 1])
                        {
                            int nchg = pnum[j];
                            pnum[j] = pnum[j - 1];
                            pnum[j - 1] = nchg;
                            string schg = str[j];
                            str[j] = str[j - 1];
                            str[j - 1] = schg;
                        }
                }

                return str;
            }
            catch
            {
                // A failure outside the per-entity handling, such as in the query or in ToInt,
                // returns null here. GetPortName returns an empty array in that case instead.
                return null;
            }
        }

        //[Serial] PnP에서 지정된 Port명에 대한 ID얻기
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetPortID(string Port)
        {
            // The ")" makes "COM1" match "(COM1)" but not "(COM10)".
            Port += ")";
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity");
                ManagementObjectCollection ports = searcher.Get();
                foreach (ManagementObject port in ports)
                {
                    try
                    {
                        if (port.Properties["Name"].Value.ToString().Contains(Port))
                        {
                            string desc = port.Properties["PNPDeviceID"].Value.ToString().ToUpper();
                            // Cuts from "VID" to 8 characters past "PID", so
                            // "USB\VID_1234&PID_5678\SN" gives "VID_1234&PID_5678" (the PID index
                            // is 9 past the VID index, so the length is 17). The first matching
                            // entity wins.
                            if (desc.Contains("VID") && desc.Contains("USB"))
                                return desc.Substring(desc.IndexOf("VID"), desc.IndexOf("PID") - desc.IndexOf("VID") + 8);
                        }
                    }
                    catch 
                    {
                    }
                }
                searcher.Dispose();
            }
            catch
            {
                ;
            }
            // Empty when no USB entity with a VID names this port, or when the query fails.
            return "";
        }

        //[Serial] PnP에서 지정된 ID값에 대한 Port명 얻기
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetIDPort(string sVID_PID)
        {
            try
            {
                string VID, PID;
                // Expects "VVVV" followed by one separator and "PPPP", such as "1234;5678" from
                // GetPortInf. Shorter input throws, and the outer catch makes the result "".
                VID = sVID_PID.Substring(0, 4);
                PID = sVID_PID.Substring(5, 4);
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity");
                ManagementObjectCollection ports = searcher.Get();
                foreach (ManagementObject port in ports)
                {
                    try
                    {

                        if (port.Properties["Name"].Value.ToString().Contains("(COM"))
                        {
                            string desc = port.Properties["PNPDeviceID"].Value.ToString().ToUpper();
                            string str = port.Properties["Name"].Value.ToString();
                            // VID and PID are matched as substrings anywhere in the uppercased ID,
                            // not as their own fields, so the input should be uppercase to match.
                            // The first matching port wins.
                            if (desc.Contains("VID") && desc.Contains("USB") && desc.Contains(VID) && desc.Contains(PID))
                                return str.Substring(str.IndexOf("(COM") + 1, str.IndexOf(")") - str.IndexOf("(COM") - 1);
                        }
                    }
                    catch
                    {
                    }
                }
                searcher.Dispose();
            }
            catch
            {
                ;
            }
            return "";
        }

        //[Serial] 연결된 VID_PID에 대한 Port명 얻기
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetIDandPort_PnP()
        {
            string str = string.Empty;
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity");
                ManagementObjectCollection ports = searcher.Get();
                foreach (ManagementObject port in ports)
                {
                    try
                    {
                        if (port.Properties["Name"].Value.ToString().Contains("(COM"))
                        {
                            string desc = port.Properties["PNPDeviceID"].Value.ToString().ToUpper();
                            string w = port.Properties["Name"].Value.ToString();
                            
                            // w keeps the text after "(", such as "COM7)".
                            w = w.Substring(w.IndexOf("(COM") + 1);
                            // Appends an entry such as "COM7-abcd_00ef;" for an ID
                            // "USB\VID_ABCD&PID_00EF\1". The VID and PID are lowercased and taken
                            // as the 4 characters after "VID_" and after "PID_".
                            if (desc.Contains("VID") && desc.Contains("USB") && w.Contains(")"))
                                str += w.Substring(0, w.IndexOf(")")) + "-" + desc.Substring(desc.IndexOf("VID") + 4, 4).ToLower() + "_" + desc.Substring(desc.IndexOf("PID") + 4, 4).ToLower() + ";";
                        }
                    }
                    catch
                    {
                    }
                }
                searcher.Dispose();
            }
            catch
            {
                ;
            }
            // Each pair ends with ';', and the result is empty if nothing matched.
            return str;
        }

        //[Serial] SYSTEM\CurrentControlSet\Enum\USB에서 연결된 VID_PID에 대한 Port명 얻기
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetIDandPort_REG()
        {
            string str = string.Empty;
            string com = string.Empty;
            string StrPorts = string.Empty;
            string[] StringSeparator = { ";" };
            try
            {
                string strKeyPorts = @"HARDWARE\DEVICEMAP\SERIALCOMM";
                RegistryKey Key = Registry.LocalMachine.OpenSubKey(strKeyPorts);
                if (Key != null)
                {
                    string[] PortNames = Key.GetValueNames();

                    for (int i = 0; i < PortNames.Length; i++)
                    {
                        // Collects the COM name of every port listed in SERIALCOMM. The instances
                        // found below are checked against this list.
                        StrPorts += (string)Key.GetValue(PortNames[i]) + ";";
                    }
                    Key.Close();
                }

                string[] Ports = StrPorts.Split(StringSeparator, StringSplitOptions.RemoveEmptyEntries);

                strKeyPorts = @"SYSTEM\CurrentControlSet\Enum\USB";
                Key = Registry.LocalMachine.OpenSubKey(strKeyPorts);
                if (Key != null)
                {
                    // Each subkey is named after a device, such as "VID_1234&PID_5678", and holds
                    // that device's instance subkeys.
                    string[] slot = Key.GetSubKeyNames();
                    Key.Close();

                    foreach (string s in slot)
                    {
                        Key = Registry.LocalMachine.OpenSubKey(strKeyPorts + @"\" + s);
                        if (Key != null)
                        {
                            string[] inst = Key.GetSubKeyNames();
                            Key.Close();

                            foreach (string i in inst)
                            {
                                Key = Registry.LocalMachine.OpenSubKey(strKeyPorts + @"\" + s + @"\" + i + @"\Device Parameters");
                                if (Key != null)
                                {
                                    // Instances without a PortName value are skipped.
                                    if (Key.GetValue("PortName") == null)
                                    {
                                        Key.Close();
                                        continue;
                                    }
                                    com = (string)Key.GetValue("PortName");

                                    // An instance is listed only if its PortName is also in
                                    // SERIALCOMM. A port listed there more than once adds one
                                    // entry for each time it is listed.
                                    for (int j = 0; j < Ports.Length; j++)
                                    {
                                        // Takes the VID as the 4 characters at index 4, and the
                                        // PID as the 4 characters starting 5 past the first '&'.
                                        // So "VID_1234&PID_5678&MI_00" gives "COM7-1234_5678;". A
                                        // device key name that is too short throws.
                                        if (com == Ports[j])
                                            str += Ports[j] + "-" + s.Substring(4, 4).ToLower() + "_" + s.Substring(s.IndexOf("&") + 5, 4).ToLower() + ";";
                                    }

                                    Key.Close();
                                }
                            }
                        }
                    }
                }
                return str;
            }
            catch
            {
                // On an exception, the pairs gathered before the failure are still returned.
                return str;
            }
        }


        //[Serial] 지정된 Port명으로 연결된 USB Port번호(SSS) 얻기
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string USBPortInfo(string Port)
        {
            // Unlike the overload above, this scans every device and instance under Enum\USB.
            string strKey = @"SYSTEM\CurrentControlSet\Enum\USB";
            try
            {
                RegistryKey Key = Registry.LocalMachine.OpenSubKey(strKey);
                if (Key != null)
                {
                    string[] slot = Key.GetSubKeyNames();
                    Key.Close();

                    foreach (string s in slot)
                    {
                        Key = Registry.LocalMachine.OpenSubKey(strKey + @"\" + s);
                        if (Key != null)
                        {
                            string[] inst = Key.GetSubKeyNames();
                            Key.Close();

                            foreach (string i in inst)
                            {
                                Key = Registry.LocalMachine.OpenSubKey(strKey + @"\" + s + @"\" + i + @"\Device Parameters");
                                if (Key != null)
                                {
                                    // Instances without a PortName give null, which does not match
                                    // a non-null Port. The comparison is case-sensitive.
                                    if (Port == (string)Key.GetValue("PortName"))
                                    {
                                        Key.Close();
                                        // Returns the device subkey name, such as
                                        // "VID_1234&PID_5678", not the instance name. The first
                                        // match in enumeration order wins.
                                        return s;
                                    }
                                    Key.Close();
                                }
                            }
                        }
                    }
                }
                return "";
            }
            catch
            {
                return "";
            }
        }

        //[Serial] Port명에 해당하는 Friendly Name 찾기
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetFriendlyName(string Port, string strSubKey = @"SYSTEM\CurrentControlSet\Enum\USB")
        {
            // Searches Enum\USB, then Enum\USBSTOR, then Enum\USBPRINT by calling itself, and
            // stops after USBPRINT.
            string Name = string.Empty;
            try
            {
                RegistryKey Key = Registry.LocalMachine.OpenSubKey(strSubKey);
                if (Key != null)
                {
                    string[] slot = Key.GetSubKeyNames();
                    Key.Close();

                    foreach (string s in slot)
                    {
                        Key = Registry.LocalMachine.OpenSubKey(strSubKey + @"\" + s);
                        if (Key != null)
                        {
                            string[] inst = Key.GetSubKeyNames();
                            Key.Close();

                            foreach (string i in inst)
                            {
                                Key = Registry.LocalMachine.OpenSubKey(strSubKey + @"\" + s + @"\" + i + @"\Device Parameters");
                                if (Key != null)
                                {
                                    if (Port == (string)Key.GetValue("PortName"))
                                    {
                                        Key.Close();
                                        Key = Registry.LocalMachine.OpenSubKey(strSubKey + @"\" + s + @"\" + i);
                                        // A missing FriendlyName makes Name null, so the IndexOf
                                        // below throws and the catch returns null.
                                        Name = (string)Key.GetValue("FriendlyName");
                                        // Cuts at the first '(' unless it is at position 0, so
                                        // "USB Serial Device (COM5)" gives "USB Serial Device "
                                        // with its trailing space.
                                        if (Name.IndexOf('(') > 0) Name = Name.Substring(0, Name.IndexOf('('));
                                        // Only results from Enum\USB get the "(CDC)" prefix (when
                                        // the device key contains "MI_") and the ';' ending, for
                                        // example "(CDC)USB Serial Device ;".
                                        if (strSubKey == @"SYSTEM\CurrentControlSet\Enum\USB")
                                            Name = (s.Contains("MI_") ? "(CDC)" : "") + Name + ";";
                                        return Name;
                                    }
                                    else Key.Close();
                                }
                            }
                        }
                    }
                }
                // Moves on to the next key in the chain only when nothing was found in the current
                // one.
                if (strSubKey == @"SYSTEM\CurrentControlSet\Enum\USB")
                    Name = GetFriendlyName(Port, @"SYSTEM\CurrentControlSet\Enum\USBSTOR");
                else if (strSubKey == @"SYSTEM\CurrentControlSet\Enum\USBSTOR")
                    Name = GetFriendlyName(Port, @"SYSTEM\CurrentControlSet\Enum\USBPRINT");

                // Empty if no key in the chain holds the port, and also right away for any
                // strSubKey outside the chain.
                return Name;

            }
            catch
            {
                // An exception returns whatever Name held at this level. A failure inside a
                // recursive call is handled by that call's own catch.
                return Name;
            }
        }

    }
}
