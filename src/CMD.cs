/*
 * Holds the device command byte sequences, as shared static arrays and hex strings, that callers
 * write to the display over CSerial. Most arrays start with 0x1D then 'I' (29 and 0x49 are the
 * same two values) followed by a selector byte. Reads in the 0xA8 group and writes in the 0xA9
 * group reuse the same fourth byte, as GetBaudRatelist and SetBaudRate both do with 1. The fields
 * are static and not readonly, so a caller that writes into an element changes the bytes that
 * every later sender of that field gets.
 */
using System;

namespace VFD_Setup
{
    internal class CMD
    {
        /// <summary>
        /// Decimal 29 is the same lead byte as the 0x1D used from GetSerial_R onward, and these
        /// three-byte queries differ only in their last byte.
        /// </summary>
        public static byte[] GetVID = { 29, (byte)'I', 1 };
        public static byte[] GetPID = { 29, (byte)'I', 2 };
        public static byte[] Getdescription = { 29, (byte)'I', 3 };
        public static byte[] GetFirmware = { 29, (byte)'I', 4 };
        /// <summary>
        /// GetFirmware_R and GetManufacture end in 'A' and 'B', the same bytes 0x41 and 0x42 that
        /// end AskFirmware_CMD_03 and AskMaker_CMD.
        /// </summary>
        public static byte[] GetFirmware_R = { 29, (byte)'I', (byte)'A' };
        /// <summary>
        /// Same three bytes as AskFirmware_CMD_02, since 5 and 0x05 are equal.
        /// </summary>
        public static byte[] GetDotMatrixSize = { 29, (byte)'I', 5 };
        public static byte[] GetDeviceName = { 29, (byte)'I', 18 };
        public static byte[] GetManufacture = { 29, (byte)'I', (byte)'B' };
        public static byte[] GetSerial = { 29, (byte)'I', (byte)'D' };
        /// <summary>
        /// SetSerial_R below carries the same 12 after 0xA9.
        /// </summary>
        public static byte[] GetSerial_R = { 0x1D, (byte)'I', 0xA8, 12 };
        public static byte[] GetBaudRatelist = { 0x1D, (byte)'I', 0xA8, 1 };
        public static byte[] GetScreenModelist = { 0x1D, (byte)'I', 0xA8, 2 };
        public static byte[] GetInterCharlist = { 0x1D, (byte)'I', 0xA8, 3 };
        public static byte[] GetCodePagelist = { 0x1D, (byte)'I', 0xA8, 4 };
        public static byte[] GetCommandModelist = { 0x1D, (byte)'I', 0xA8, 5 };
        public static byte[] GetStandbyMode = { 0x1D, (byte)'I', 0xA8, 8 };
        /// <summary>
        /// The fifth byte numbers the four welcome-message reads 1 to 4, matching the fifth byte of
        /// SetMsg_L1 to SetMsg_L4.
        /// </summary>
        public static byte[] GetWelcomemessage1 = { 0x1D, (byte)'I', 0xA8, 7, 1 };
        public static byte[] GetWelcomemessage2 = { 0x1D, (byte)'I', 0xA8, 7, 2 };
        public static byte[] GetWelcomemessage3 = { 0x1D, (byte)'I', 0xA8, 7, 3 };
        public static byte[] GetWelcomemessage4 = { 0x1D, (byte)'I', 0xA8, 7, 4 };
        public static byte[] GetMsgType = { 0x1D, (byte)'I', 0xA8, 9 };
        public static byte[] GetMsgLogoNo = { 0x1D, (byte)'I', 0xA8, 10 };
        public static byte[] GetMsgLogoData = { 0x1D, (byte)'I', 0xA8, 11, 1 };
        public static byte[] GetMsgLogoSec = { 0x1D, (byte)'I', 0xA8, 13 };
        public static byte[] ShowMsgLogNo = { 0x1D, (byte)'I', 0xA8, 14, 1 };

        /// <summary>
        /// These five setters share one 13-byte lead and differ only in the final byte: 0 for VID,
        /// 1 for PID, 2 for DeviceName, 3 for description and 5 for Serial, so the values do not
        /// follow the field order.
        /// </summary>
        public static byte[] SetVID = { 0x1D, (byte)'H', (byte)'L', (byte)'A', (byte)'B', (byte)'A', (byte)'U', 0x20, (byte)'l', (byte)'a', (byte)'b', (byte)'a', (byte)'u', 0 };
        public static byte[] SetPID = { 0x1D, (byte)'H', (byte)'L', (byte)'A', (byte)'B', (byte)'A', (byte)'U', 0x20, (byte)'l', (byte)'a', (byte)'b', (byte)'a', (byte)'u', 0x001 };
        public static byte[] Setdescription = { 0x1D, (byte)'H', (byte)'L', (byte)'A', (byte)'B', (byte)'A', (byte)'U', 0x20, (byte)'l', (byte)'a', (byte)'b', (byte)'a', (byte)'u', 0x003 };
        public static byte[] SetDeviceName = { 0x1D, (byte)'H', (byte)'L', (byte)'A', (byte)'B', (byte)'A', (byte)'U', 0x20, (byte)'l', (byte)'a', (byte)'b', (byte)'a', (byte)'u', 0x002 };
        public static byte[] SetSerial = { 0x1D, (byte)'H', (byte)'L', (byte)'A', (byte)'B', (byte)'A', (byte)'U', 0x20, (byte)'l', (byte)'a', (byte)'b', (byte)'a', (byte)'u', 0x005 };
        public static byte[] SetSerial_R = { 0x1D, (byte)'I', 0xA9, 12 };
        /// <summary>
        /// The writers from here to SetCommandMode carry one extra 0 byte after the selector their
        /// 0xA8 readers use, and SetStandbyMode carries three.
        /// </summary>
        public static byte[] SetBaudRate = { 0x1D, (byte)'I', 0xA9, 1, 0 };
        public static byte[] SetScreenMode = { 0x1D, (byte)'I', 0xA9, 2, 0 };
        public static byte[] SetInterChar = { 0x1D, (byte)'I', 0xA9, 3, 0 };
        public static byte[] SetCodePage = { 0x1D, (byte)'I', 0xA9, 4, 0 };
        public static byte[] SetCommandMode = { 0x1D, (byte)'I', 0xA9, 5, 0 };
        public static byte[] SetStandbyMode = { 0x1D, (byte)'I', 0xA9, 8, 0, 0, 0 };
        /// <summary>
        /// SetMsg is SetMsg_L1 without its last 0 byte.
        /// </summary>
        public static byte[] SetMsg = { 0x1D, (byte)'I', 0xA9, 7, 1 };
        public static byte[] SetMsg_L1 = { 0x1D, (byte)'I', 0xA9, 7, 1, 0 };
        public static byte[] SetMsg_L2 = { 0x1D, (byte)'I', 0xA9, 7, 2, 0 };
        public static byte[] SetMsg_L3 = { 0x1D, (byte)'I', 0xA9, 7, 3, 0 };
        public static byte[] SetMsg_L4 = { 0x1D, (byte)'I', 0xA9, 7, 4, 0 };
        public static byte[] SetMsgType = { 0x1D, (byte)'I', 0xA9, 9, 0 };
        /// <summary>
        /// Pairs with GetMsgLogoData, both using 11 then 1; SetMsgLogoSec adds a 3 after the 13
        /// that GetMsgLogoSec sends alone.
        /// </summary>
        public static byte[] SetLogo = { 0x1D, (byte)'I', 0xA9, 11, 1 };
        public static byte[] SetMsgLogo = { 0x1D, (byte)'I', 0xA9, 10, 0, 1, 1 };
        public static byte[] SetMsgLogoSec = { 0x1D, (byte)'I', 0xA9, 13, 3 };
        /// <summary>
        /// Selector 0 is used by no reader in the 0xA8 group.
        /// </summary>
        public static byte[] SetColor = { 0x1D, (byte)'I', 0xA9, 0 };
        /// <summary>
        /// ImmBaud_TD650, ReStart_R and Isp1st end in the same ten character bytes; ReStart_R and
        /// Isp1st differ only in their third byte, 0xC0 against 0x80, while ImmBaud_TD650 has 0xA1
        /// then 0 there.
        /// </summary>
        public static byte[] ImmBaud_TD650 = { 0x1D, (byte)'I', 0xA1, 0, (byte)'L', (byte)'A', (byte)'B', (byte)'A', (byte)'U', (byte)'L', (byte)'A', (byte)'B', (byte)'A', (byte)'U' };

        public static byte[] Reset = { 0x1B, (byte)'@' };
        public static byte[] ReStart = { 0x1C, (byte)'A' };
        public static byte[] ReStart_R = { 0x1D, (byte)'I', 0xC0, (byte)'L', (byte)'A', (byte)'B', (byte)'A', (byte)'U', (byte)'L', (byte)'A', (byte)'B', (byte)'A', (byte)'U' };
        public static byte[] Ask_Codepage = { 0x1D, (byte)'I', 0x70 };
        /// <summary>
        /// The single byte 0xAA is also the reply Check_return waits for by default.
        /// </summary>
        public static byte[] Codepage_Continue = { 0xAA };
        public static byte[] Move_Start = { 0x0B };

        /// <summary>
        /// GetSetting_HP220 and CheckDORDELIN_CMD hold the same two bytes, 0x1B 0xEE.
        /// </summary>
        public static Byte[] GetSetting_LD = { 0x1B, 0xEC };
        public static Byte[] GetSetting_HP220 = { 0x1B, 0xEE };
        /// <summary>
        /// Three four-byte commands in a row, equal to unLockSetting_LCM, sGetSetting_LCM and
        /// LockSetting_LCM (31 is 0x1F), so one write sends all three.
        /// </summary>
        public static Byte[] GetSetting_LCM = { 0x1D, (byte)'I', 0x15, 1, 0x1D, (byte)'I', 0x15, 2, 0x1D, (byte)'I', 0x15, 31 };
        /// <summary>
        /// The same three commands as GetSetting_LCM, each preceded by two zero bytes.
        /// </summary>
        public static Byte[] GetSetting_LD380 = { 0, 0, 0x1D, (byte)'I', 0x15, 1, 0, 0, 0x1D, (byte)'I', 0x15, 2, 0, 0, 0x1D, (byte)'I', 0x15, 31 };
        /// <summary>
        /// Two zero bytes and unLockSetting_LCM, two zero bytes and sSetSetting_LCM, a fixed
        /// 11-byte payload, three zero bytes, then LockSetting_LCM.
        /// </summary>
        public static Byte[] SetSetting_LD380 = { 0, 0, 0x1D, (byte)'I', 0x15, 1, 0, 0, 0x1D, (byte)'I', 0x15, 0x03, 0x33, 0x30, 0x30, 0x38, 0x64, 0x31, 0x30, 0x30, 0x30, 0x30, 0x30, 0, 0, 0, 0x1D, (byte)'I', 0x15, 0x1F };
        /// <summary>
        /// unLockSetting_LCM followed by sSetSetting_LCM, with no payload and no lock command.
        /// </summary>
        public static Byte[] SetSetting_LCM = { 0x1D, (byte)'I', 0x15, 1, 0x1D, (byte)'I', 0x15, 3 };
        public static Byte[] unLockSetting_LCM = { 0x1D, (byte)'I', 0x15, 1 };
        public static Byte[] sGetSetting_LCM = { 0x1D, (byte)'I', 0x15, 2 };
        public static Byte[] sSetSetting_LCM = { 0x1D, (byte)'I', 0x15, 3 };
        public static Byte[] LockSetting_LCM = { 0x1D, (byte)'I', 0x15, 0x1F };
        public static Byte[] DownloadFont_LCM = { 0x1C, 0xCC };
        public static Byte[] DownloadFont_LCM2 = { 0x1C, 0xCD };
        /// <summary>
        /// 0x010 is 16, so the third byte is 0x10.
        /// </summary>
        public static Byte[] AskScreenModeList_LD380_LM300 = { 0x1D, (byte)'I', 0x010, 0 };

        /// <summary>
        /// Like Cursor_On and Cursor_Off below, this pair differs only in a last byte of 1 or 0.
        /// </summary>
        public static Byte[] Reverse_Start = { 0x1F, (byte)'r', 0x01 };
        public static Byte[] Reverse_End = { 0x1F, (byte)'r', 0x00 };


        public static Byte[] CheckDORDELIN_CMD = { 0x1B, 0xEE };
        public static Byte[] AskFirmware_CMD_02 = { 0x1D, (byte)'I', 0x05 };
        public static Byte[] AskFirmware_CMD_03 = { 0x1F, (byte)'(', 0x42, 0x02, 0x00, 0x30, 0x41 };
        public static Byte[] AskMaker_CMD = { 0x1F, (byte)'(', 0x42, 0x02, 0x00, 0x30, 0x42 };

        public static Byte[] Cursor_Off = { 0x1F, (byte)'C', 0x00 };
        public static Byte[] Cursor_On = { 0x1F, (byte)'C', 0x01 };

        public static Byte[] Scroll_Unicode = { 0x1D, (byte)'I', 0xFF, 0x00, 0x00 };

        /// <summary>
        /// LScroll_1 is one byte with no 0x1B lead, unlike the other three scroll commands.
        /// </summary>
        public static Byte[] LScroll_1 = { 0x05 };
        public static Byte[] LScroll_2 = { 0x1B, 0x06 };
        public static Byte[] RScroll_1 = { 0x1B, 0x07 };
        public static Byte[] RScroll_2 = { 0x1B, 0x0B };

        /// <summary>
        /// These four share the tail 0x55 0xAA and differ only in their first byte.
        /// </summary>
        public static Byte[] bootloader = { 0x02, 0x55, 0xAA }; // usb
        public static Byte[] Isp1st = { 0x1D, (byte)'I', 0x80, (byte)'L', (byte)'A', (byte)'B', (byte)'A', (byte)'U', (byte)'L', (byte)'A', (byte)'B', (byte)'A', (byte)'U' };
        public static Byte[] Update_Success = { 0x05, 0x55, 0xAA }; // 0x05
        public static Byte[] Prog_sector = { 0x01, 0x55, 0xAA }; // 0x01
        public static Byte[] Erase = { 0x00, 0x55, 0xAA }; // 0x00

        /// <summary>
        /// Written in decimal, where 27 is 0x1B, the lead byte written in hex elsewhere.
        /// </summary>
        public static Byte[] IspLD9601stcmd = { 27, 0xEA, 76, 65, 66, 65, 85, 76, 65, 66, 65, 85 };
        public static Byte[] baud115200 = { 28, 62, 3 };
        public static Byte[] TempCodepage = { 0x1B, 0x74, 0x00 };
        public static Byte[] TempInterChar = { 0x1B, 0x52, 0x00 };
        public static Byte[] T_1C2E = { 0x1C, 0x2E };
        public static Byte[] T_1C37 = { 0x1C, 0x37 };

        /// <summary>
        /// 0x49 is 'I', so this starts like the other 0x1D 'I' commands, followed by 0xA0 0x80 and
        /// three zero bytes.
        /// </summary>
        public static byte[] Get_HoursPoweredCount = { 0x1D, 0x49, 0xA0, 0x80, 00, 00, 00 }; // GetPowerHour

        /// <summary>
        /// The LM930 pair differs only in the last byte, 0xEE against 0xEF, and 0x1d equals 0x1D.
        /// </summary>
        public static Byte[] GetSetting_LM930 = { 0x1d, (byte)'I', 0xee };
        public static Byte[] SetSetting_LM930 = { 0x1d, (byte)'I', 0xef };
        /// <summary>
        /// Hex text, sent through DeviceToolkit.ToByteArray: asks an LM930 to take a code-page download
        /// (answered 0xAA).
        /// </summary>
        public static string GetFWver_LM930 = "1D49F0";

        /// <summary>
        /// TD820 media commands as hex text, in the 1D 49 B0 group of the file write 1D 49 B0 02:
        /// switch to update mode, start a playlist session, open a file for reading, abort a
        /// transfer.
        /// </summary>
        public static string IAP = "1D49B000";
        public static string PlayList = "1D49B001";
        public static string cmdOpenFile = "1D49B003";
        public static string cmdAbort = "1D49B004";
    }
}
