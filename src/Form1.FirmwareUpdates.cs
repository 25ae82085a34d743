/*
 * Flashes firmware images into several display device families over a serial port, one private
 * routine per family, each taking the whole image as a byte array and returning true only when the
 * transfer finishes. Each routine opens the port chosen in COMselect_CB and gets the device's
 * loader to answer, if needed by sending an entry sequence at the baud rate from Baudselect_CB and
 * reconnecting. It then checks a password reply and sends the image in fixed-size framed blocks
 * with address headers, reporting progress through FUprogressBar and label10, while the RDmode
 * field lets some routines skip all-zero blocks. Six routines end with a boot command; UpdateLD220
 * returns true after its last block. Any exception becomes false, and a finally block closes the
 * port on every exit path.
 */
using System;
using System.Data;
using System.IO.Ports;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace VFD_Setup
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Flashes 240 blocks of 256 bytes, from offset 0xFF00 down to 0x1000, so Bin must hold at
        /// least 0x10000 bytes; addresses go out as two bytes. Returns false if the port will not
        /// open, the loader never answers, the password reply is not 0xAA, a block fails three
        /// times, or anything throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool UpdateLD960(byte[] Bin)
        {
            var oSerial = new CSerial();
            // The three short commands share one shape, a command byte followed by 0x55 0xAA; the
            // block frame below reuses that pair in bytes 1 and 2.
            var PassWord_ISP = new[] { (byte)0x00, (byte)0x55, (byte)0xAA };
            var PassWord_SB = new[] { (byte)0x02, (byte)0x55, (byte)0xAA };
            var BOOT_ISP = new[] { (byte)0x05, (byte)0x55, (byte)0xAA };
            var ENTER_SB = new[] { (byte)0x1b, (byte)0xEA, (byte)0x4C, (byte)0x41, (byte)0x42, (byte)0x41, (byte)0x55, (byte)0x4C, (byte)0x41, (byte)0x42, (byte)0x41, (byte)0x55 };
            try
            {
                // The port name is the text before the first space of the selected entry; with no
                // space, IndexOf gives -1, Substring throws, and the catch returns false.
                string strCOM = COMselect_CB.Text.Substring(0, COMselect_CB.Text.IndexOf(' '));
                label10.Text = TextTable.GetString(22860) + sStatus;

                // This family is reached at the user's chosen baud rate for both the entry
                // sequence and the transfer.
                if (oSerial.Open(strCOM, DeviceToolkit.ToInt(Baudselect_CB.Text)) == false) return false;

                oSerial.ClearComPortBuff();
                // If the loader does not answer the probe, the entry sequence is sent, the device
                // gets one second, and the probe is repeated once; a second failure aborts.
                if (oSerial.Check_return(PassWord_SB, 170, 1) == false)
                {
                    if (ENTER_SB != null)
                        oSerial.SendData(ENTER_SB, false);
                    Thread.Sleep(1000);
                    // Bytes received during the pause are discarded, so the repeated probe is not
                    // judged on them.
                    oSerial.ClearComPortBuff();
                    if (oSerial.Check_return(PassWord_SB, 170, 1) == false)
                        return false;
                }

                label10.Text = TextTable.GetString(24068) + sStatus;

                // Check Password
                oSerial.SendData(PassWord_ISP, false);
                // Only the first returned byte is checked; if the result were empty, the index
                // would throw and the catch would turn that into false.
                byte[] ReturnData = oSerial.ReadByte(1, 10000, 0);
                if (ReturnData[0] != 0xAA) return false;

                // Frame layout: byte 0 is 0x01, bytes 1 and 2 are 0x55 0xAA, bytes 3 to 5 hold the
                // address, and bytes 6 to 261 hold the 256 data bytes. Only the address and data
                // bytes change from block to block.
                byte[] Basedata = new byte[262];
                Basedata[0] = 0x01;
                Basedata[1] = (byte)0x55;
                Basedata[2] = (byte)0xAA;
                // Blocks go from the top down: offset 0 uses 0xFF00, the loop header lowers RomAdd
                // by 256 each pass, and block 239 starts at 0xFF00 - 239*256 = 0x1000.
                int RomAdd = 0xFF00;
                int D_flag = 1;
                int Fill_Cnt = 0;
                int ProgressCount = 0;
                // The bar runs from 0 to the block count, 240, and is stepped once per block,
                // whether or not that block is sent.
                FUprogressBar.Maximum = 240;
                // FUProgressBar is a second reference to the FUprogressBar control, so changes
                // through either act on the same bar.
                ProgressBar FUProgressBar = FUprogressBar;
                int fUprogressBar;
                FUprogressBar.Minimum = fUprogressBar = 0;
                FUProgressBar.Value = fUprogressBar;
                // ProgressCount starts as the block count and drops by one for each skipped block;
                // it is the denominator of the percentage shown below.
                ProgressCount = checked(FUprogressBar.Maximum - FUprogressBar.Minimum);
                for (int offset = 0; offset < FUprogressBar.Maximum; offset++, RomAdd -= 256)
                {
                    // Fill_Cnt is raised only in the else branch. With RDmode set, every block
                    // goes through this zero check, and D_flag stays 0 only when all 256 bytes are
                    // zero. With RDmode clear, every block is copied with D_flag still 1 and is
                    // sent.
                    if ((RDmode == true) && (Fill_Cnt < 3))
                    {
                        D_flag = 0;
                        // Check for non-empty data
                        for (int i = 0; i <= 255; i++)
                        {
                            Basedata[i + 6] = Bin[checked(RomAdd + i)];
                            if (Basedata[i + 6] != 0)
                                D_flag = 1;
                        }
                    }
                    else
                    {
                        Fill_Cnt = checked(Fill_Cnt + 1);
                        for (int i = 0; i <= 255; i++) Basedata[(int)(i + 6)] = Bin[checked(RomAdd + i)];
                    }

                    // Value is stepped before the skip branch, so raising Minimum for a skipped
                    // block never moves it past Value.
                    FUProgressBar = FUprogressBar;
                    fUprogressBar = FUProgressBar.Value;
                    FUProgressBar.Value = checked(fUprogressBar + 1);

                    // A skipped all-zero block sends nothing. Raising Minimum and lowering
                    // ProgressCount together keep the percentage counting only sent blocks.
                    // Example: after 10 blocks with 4 skipped, Value is 10, Minimum 4 and
                    // ProgressCount 236, which shows 6*100/236 = 2. D_flag is reset so the next
                    // block is checked afresh.
                    if (D_flag == 0)
                    {
                        D_flag = 1;
                        ProgressCount = checked(ProgressCount - 1);
                        FUProgressBar = FUprogressBar;
                        fUprogressBar = FUProgressBar.Minimum;
                        FUProgressBar.Minimum = checked(fUprogressBar + 1);
                        // DoEvents lets the form repaint the bar and label while this loop runs on
                        // the UI thread.
                        Application.DoEvents();
                    }
                    else
                    {
                        // This family uses 16-bit addresses, so byte 3 stays 0; for RomAdd 0xFF00,
                        // bytes 4 and 5 are 0xFF and 0x00.
                        Basedata[3] = 0;
                        Basedata[4] = (byte)(RomAdd >> 8);
                        Basedata[5] = (byte)RomAdd;
                        // Each block gets up to three attempts: failures at errcount 0 and 1
                        // retry, and a failure at errcount 2 aborts the whole update.
                        int errcount = 0;
                        while (true)
                        {
                            // Write Data
                            if (oSerial.Check_return(Basedata, 170, 1))
                            {
                                break;
                            }

                            if (errcount == 2) return false;
                            // Error
                            errcount = checked(errcount + 1);
                        }
                    }

                    // Integer percentage; with no skipped blocks, block 120 shows 120*100/240 =
                    // 50.
                    label10.Text = TextTable.GetString(24278) + checked((FUprogressBar.Value - FUprogressBar.Minimum) * 100 / ProgressCount) + TextTable.GetString(0) + sStatus;
                    Application.DoEvents();
                }

                // After a short pause the boot command is sent, and its result becomes the
                // method's result.
                Thread.Sleep(10);
                // Boot
                return oSerial.Check_return(BOOT_ISP, 170, 1);
            }
            catch
            {
                // Any exception, such as an out-of-range index into a Bin that is too short,
                // becomes false with no detail kept.
                return false;
            }
            finally
            {
                // Runs on every exit, including the early returns, so the port is closed however
                // the update ends.
                oSerial.Close();
            }
        }

        /// <summary>
        /// Flashes 344 blocks of 256 bytes from offset 0x17F00 down to 10240, with three-byte
        /// addresses, so Bin must hold at least 0x18000 bytes. The loader is reached at a fixed
        /// 115200 baud; only the entry sequence uses the user's rate. Every block is sent, and the
        /// first failed block ends the update with false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool UpdateLM930(byte[] Bin)
        {
            var oSerial = new CSerial();
            var PassWord = new[] { (byte)0x00, (byte)0x55, (byte)0xAA };
            var PassWord_SB = new[] { (byte)0x02, (byte)0x55, (byte)0xAA };
            var BOOT = new[] { (byte)0x05, (byte)0x55, (byte)0xAA };
            var ENTER_SB = new[] { (byte)0x1D, (byte)0x49, (byte)0x80, (byte)0x4C, (byte)0x41, (byte)0x42, (byte)0x41, (byte)0x55, (byte)0x4C, (byte)0x41, (byte)0x42, (byte)0x41, (byte)0x55 };
            try
            {
                string strCOM = COMselect_CB.Text.Substring(0, COMselect_CB.Text.IndexOf(' '));
                label10.Text = TextTable.GetString(22860) + sStatus;

                // The loader is opened at 115200 regardless of the selected baud rate.
                if (oSerial.Open(strCOM, 115200) == false) return false;

                oSerial.ClearComPortBuff();
                // On a failed probe, the port is reopened at the user's rate to send the entry
                // sequence, then closed for four seconds and reopened at 115200. The probe is not
                // repeated, so the password check below is the first thing that confirms the
                // loader is listening.
                if (oSerial.Check_return(PassWord_SB, 170, 1) == false)
                {
                    oSerial.Close();
                    Thread.Sleep(10);
                    if (oSerial.Open(strCOM, DeviceToolkit.ToInt(Baudselect_CB.Text)) == false) return false;
                    if (ENTER_SB != null) oSerial.SendData(ENTER_SB, false);
                    Thread.Sleep(10);
                    oSerial.Close();
                    Thread.Sleep(4000);

                    if (oSerial.Open(strCOM, 115200) == false) return false;
                    oSerial.ClearComPortBuff();
                }

                label10.Text = TextTable.GetString(24068) + sStatus;

                // Check Password
                oSerial.SendData(PassWord, false);
                byte[] ReturnData = oSerial.ReadByte(1, 3000, 0);
                if (ReturnData[0] != 0xAA) return false;
                byte[] Basedata = new byte[262];
                Basedata[0] = 0x01;
                Basedata[1] = (byte)0x55;
                Basedata[2] = (byte)0xAA;
                int RomAdd = 0x17F00;
                int ProgressCount;
                // Maximum is the block count: (98048 - 10240) / 256 + 1 = 344, matching the loop
                // from 0x17F00 down to 10240 inclusive.
                FUprogressBar.Maximum = (RomAdd - 10240) / 256 + 1;
                ProgressBar FUProgressBar = FUprogressBar;
                int fUprogressBar;
                FUprogressBar.Minimum = fUprogressBar = 0;
                FUProgressBar.Value = fUprogressBar;
                ProgressCount = checked(FUprogressBar.Maximum - FUprogressBar.Minimum);
                while ((RomAdd >= 10240))  // EEPROM 10240-17fff
                {
                    // set Basedata
                    for (int i = 0; i <= 255; ++i) Basedata[(int)(i + 6)] = Bin[checked(RomAdd + i)];
                    FUProgressBar = FUprogressBar;
                    fUprogressBar = FUProgressBar.Value;
                    FUProgressBar.Value = checked(fUprogressBar + 1);
                    // Three address bytes are needed because offsets reach 0x17F00; for that first
                    // block, bytes 3 to 5 are 0x01, 0x7F and 0x00.
                    Basedata[3] = (byte)(RomAdd >> 16);
                    Basedata[4] = (byte)(RomAdd >> 8);
                    Basedata[5] = (byte)RomAdd;

                    // check the write status
                    if (oSerial.Check_return(Basedata, 170, 1) == false) return false;

                    // No block is skipped here, so Minimum stays 0 and the percentage is
                    // Value*100/344; for example, 172 blocks shows 50.
                    label10.Text = TextTable.GetString(24278) + checked((FUprogressBar.Value - FUprogressBar.Minimum) * 100 / ProgressCount) + TextTable.GetString(0) + sStatus;
                    Application.DoEvents();
                    // After the block at 0x2800, RomAdd becomes 0x2700 = 9984, which is below
                    // 10240 and ends the loop.
                    RomAdd = checked(RomAdd - 256);
                }

                Thread.Sleep(10);
                // Boot
                return oSerial.Check_return(BOOT, 170, 1);
            }
            catch
            {
                return false;
            }
            finally
            {
                oSerial.Close();
            }
        }

        /// <summary>
        /// Matches UpdateLM930 step for step: a fixed 115200 loader rate, the same entry sequence
        /// and four-second wait, and 344 blocks from 0x17F00 down to 10240, each sent once with no
        /// retry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool UpdateLM730(byte[] Bin)
        {
            var oSerial = new CSerial();
            var PassWord = new[] { (byte)0x00, (byte)0x55, (byte)0xAA };
            var PassWord_SB = new[] { (byte)0x02, (byte)0x55, (byte)0xAA };
            var BOOT = new[] { (byte)0x05, (byte)0x55, (byte)0xAA };
            var ENTER_SB = new[] { (byte)0x1D, (byte)0x49, (byte)0x80, (byte)0x4C, (byte)0x41, (byte)0x42, (byte)0x41, (byte)0x55, (byte)0x4C, (byte)0x41, (byte)0x42, (byte)0x41, (byte)0x55 };
            try
            {
                string strCOM = COMselect_CB.Text.Substring(0, COMselect_CB.Text.IndexOf(' '));
                label10.Text = TextTable.GetString(22860) + sStatus;

                if (oSerial.Open(strCOM, 115200) == false) return false;

                oSerial.ClearComPortBuff();
                // Same fallback as UpdateLM930: the entry sequence goes out at the user's rate,
                // then the port reconnects at 115200 without a second probe.
                if (oSerial.Check_return(PassWord_SB, 170, 1) == false)
                {
                    oSerial.Close();
                    Thread.Sleep(10);
                    if (oSerial.Open(strCOM, DeviceToolkit.ToInt(Baudselect_CB.Text)) == false) return false;
                    if (ENTER_SB != null) oSerial.SendData(ENTER_SB, false);
                    Thread.Sleep(10);
                    oSerial.Close();
                    Thread.Sleep(4000);

                    if (oSerial.Open(strCOM, 115200) == false) return false;
                    oSerial.ClearComPortBuff();
                }

                label10.Text = TextTable.GetString(24068) + sStatus;

                // Check Password
                oSerial.SendData(PassWord, false);
                byte[] ReturnData = oSerial.ReadByte(1, 3000, 0);
                if (ReturnData[0] != 0xAA) return false;
                byte[] Basedata = new byte[262];
                Basedata[0] = 0x01;
                Basedata[1] = (byte)0x55;
                Basedata[2] = (byte)0xAA;
                int RomAdd = 0x17F00;
                int ProgressCount;
                // As in UpdateLM930, (98048 - 10240) / 256 + 1 = 344 blocks.
                FUprogressBar.Maximum = (RomAdd - 10240) / 256 + 1;
                ProgressBar FUProgressBar = FUprogressBar;
                int fUprogressBar;
                FUprogressBar.Minimum = fUprogressBar = 0;
                FUProgressBar.Value = fUprogressBar;
                ProgressCount = checked(FUprogressBar.Maximum - FUprogressBar.Minimum);
                while ((RomAdd >= 10240))  // EEPROM 10240-17fff
                {
                    // set Basedata
                    for (int i = 0; i <= 255; ++i) Basedata[(int)(i + 6)] = Bin[checked(RomAdd + i)];
                    FUProgressBar = FUprogressBar;
                    fUprogressBar = FUProgressBar.Value;
                    FUProgressBar.Value = checked(fUprogressBar + 1);
                    Basedata[3] = (byte)(RomAdd >> 16);
                    Basedata[4] = (byte)(RomAdd >> 8);
                    Basedata[5] = (byte)RomAdd;

                    // check the write status
                    if (oSerial.Check_return(Basedata, 170, 1) == false) return false;

                    label10.Text = TextTable.GetString(24278) + checked((FUprogressBar.Value - FUprogressBar.Minimum) * 100 / ProgressCount) + TextTable.GetString(0) + sStatus;
                    Application.DoEvents();
                    // The loop ends once RomAdd drops below 10240.
                    RomAdd = checked(RomAdd - 256);
                }

                Thread.Sleep(10);
                // Boot
                return oSerial.Check_return(BOOT, 170, 1);
            }
            catch
            {
                return false;
            }
            finally
            {
                oSerial.Close();
            }
        }

        /// <summary>
        /// Flashes 96 blocks of 256 bytes upward from offset 0x2000 through 0x7FFF, so Bin must
        /// hold at least 0x8000 bytes. The handshake matches UpdateLM930, except that the device
        /// gets two seconds instead of four after the entry sequence.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool UpdateLM293(byte[] Bin)
        {
            var oSerial = new CSerial();
            var PassWord = new[] { (byte)0x00, (byte)0x55, (byte)0xAA };
            var PassWord_SB = new[] { (byte)0x02, (byte)0x55, (byte)0xAA };
            var BOOT = new[] { (byte)0x05, (byte)0x55, (byte)0xAA };
            var ENTER_SB = new[] { (byte)0x1D, (byte)0x49, (byte)0x80, (byte)0x4C, (byte)0x41, (byte)0x42, (byte)0x41, (byte)0x55, (byte)0x4C, (byte)0x41, (byte)0x42, (byte)0x41, (byte)0x55 };
            try
            {
                string strCOM = COMselect_CB.Text.Substring(0, COMselect_CB.Text.IndexOf(' '));
                label10.Text = TextTable.GetString(22860) + sStatus;

                if (oSerial.Open(strCOM, 115200) == false) return false;

                oSerial.ClearComPortBuff();
                if (oSerial.Check_return(PassWord_SB, 170, 1) == false)
                {
                    oSerial.Close();
                    Thread.Sleep(10);
                    if (oSerial.Open(strCOM, DeviceToolkit.ToInt(Baudselect_CB.Text)) == false) return false;
                    if (ENTER_SB != null) oSerial.SendData(ENTER_SB, false);
                    Thread.Sleep(10);
                    oSerial.Close();
                    Thread.Sleep(2000);

                    if (oSerial.Open(strCOM, 115200) == false) return false;
                    oSerial.ClearComPortBuff();
                }

                label10.Text = TextTable.GetString(24068) + sStatus;

                // Check Password
                oSerial.SendData(PassWord, false);
                byte[] ReturnData = oSerial.ReadByte(1, 3000, 0);
                if (ReturnData[0] != 0xAA) return false;
                byte[] Basedata = new byte[262];
                Basedata[0] = 0x01;
                Basedata[1] = (byte)0x55;
                Basedata[2] = (byte)0xAA;
                int RomAdd = 0x2000;
                int ProgressCount;
                // 96 equals (0x8000 - 0x2000) / 256, so the last block shows 100.
                FUprogressBar.Maximum = 96;
                ProgressBar FUProgressBar = FUprogressBar;
                int fUprogressBar;
                FUprogressBar.Minimum = fUprogressBar = 0;
                FUProgressBar.Value = fUprogressBar;
                ProgressCount = checked(FUprogressBar.Maximum - FUprogressBar.Minimum);
                RomAdd = 0x2000;
                // Blocks run upward from 0x2000, and the last one sent starts at 0x7F00, which is
                // 96 blocks of 256 bytes.
                while (RomAdd < 0x8000)
                {
                    // set Basedata
                    for (int i = 0; i <= 255; ++i) Basedata[(int)checked(i + 6)] = Bin[checked(RomAdd + i)];
                    FUProgressBar = FUprogressBar;
                    fUprogressBar = FUProgressBar.Value;
                    FUProgressBar.Value = checked(fUprogressBar + 1);
                    // Byte 3 is 0 throughout this range; for the first block, bytes 4 and 5 are
                    // 0x20 and 0x00.
                    Basedata[3] = (byte)(RomAdd >> 16);
                    Basedata[4] = (byte)(RomAdd >> 8);
                    Basedata[5] = (byte)RomAdd;

                    // check the write status
                    if (oSerial.Check_return(Basedata, 170, 1) == false) return false;

                    // With Minimum fixed at 0, block 24 shows 24*100/96 = 25.
                    label10.Text = TextTable.GetString(24278) +
                                   checked((FUprogressBar.Value - FUprogressBar.Minimum) * 100 / ProgressCount) +
                                   TextTable.GetString(0) + sStatus;
                    Application.DoEvents();
                    // Unlike the other routines, this one walks upward, raising the address by 256
                    // per block.
                    RomAdd = checked(RomAdd + 256);
                }

                Thread.Sleep(10);
                // Boot
                return oSerial.Check_return(BOOT, 170, 1);
            }
            catch
            {
                return false;
            }
            finally
            {
                oSerial.Close();
            }
        }

        /// <summary>
        /// Uses its own frame and handshake at 19200 baud: 126 blocks of 512 bytes from offset
        /// 0xFA00 down to 0, so Bin must hold at least 0xFC00 bytes. A failing block gets up to six
        /// attempts in total. The method returns true after the last block without sending a boot
        /// command.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool UpdateLD220(byte[] Bin)
        {
            var oSerial = new CSerial();
            var ENTER_SB = new[] { (byte)0x1B, (byte)0xCC, (byte)0xDD, (byte)0x4C, (byte)0x41, (byte)0x42, (byte)0x41, (byte)0x55, (byte)0x4C, (byte)0x41, (byte)0x42, (byte)0x41, (byte)0x55, (byte)0x01, (byte)0x01, (byte)0x01, (byte)0x01 };
            var SB_READY = new byte[1];
            var CMD_START = new[] { (byte)0x55, (byte)0xAA };
            var CMD_ISP = new[] { (byte)0x00, (byte)0x55, (byte)0xAA };
            // The 519-byte frame: byte 0 is 0x01, bytes 1 to 4 carry addresses, bytes 5 to 516
            // carry the 512 data bytes, and bytes 517 and 518 hold 0x55 0xAA at the end rather
            // than after the command byte.
            var data = new byte[519];
            data[0] = 0x01;
            // The starting values 0xFA, 0x00, 0xFB and 0xFF match the first block's start address
            // 0xFA00 and its last byte 0xFBFF. Bytes 1 and 3 are later lowered by 2 per block, in
            // step with baseAddr.
            data[1] = 0xFA;
            data[2] = 0x00;
            data[3] = 0xFB;
            data[4] = 0xFF;
            data[517] = 0x55;
            data[518] = 0xAA;
            try
            {
                string strCOM = COMselect_CB.Text.Substring(0, COMselect_CB.Text.IndexOf(' '));
                label10.Text = TextTable.GetString(22860);

                if (oSerial.Open(strCOM, 19200) == false) return false;
                // The start bytes get a one-byte reply; anything other than 0x55 leads into the
                // entry sequence.
                oSerial.SendData(CMD_START, false);
                oSerial.ReadData(ref SB_READY, 1, 800);
                if (SB_READY[0] != 0x55)
                {
                    oSerial.Close();
                    if (oSerial.Open(strCOM, DeviceToolkit.ToInt(Baudselect_CB.Text)) == false) return false;
                    // The entry sequence must be confirmed here, then the bytes of a TextTable
                    // entry are also sent. The device gets three seconds before the port is
                    // reopened at 19200.
                    if (oSerial.Check_return(ENTER_SB, 2, 1) == false) return false;
                    oSerial.SendData(DeviceToolkit.ToByteArray(TextTable.GetString(1752)), false);
                    oSerial.Close();
                    Thread.Sleep(3000);
                    if (oSerial.Open(strCOM, 19200) == false) return false;
                    oSerial.ClearComPortBuff();
                }

                label10.Text = TextTable.GetString(24068);
                // Seeding SB_READY with 0x55 makes the first pass send the password. The loop
                // allows two passes: a 0x55 reply sends it again, 0xAA breaks out, and any other
                // byte matches neither branch, so the check below fails.
                SB_READY[0] = 0x55;
                for (int i = 0; i < 2; i++)
                {
                    if (SB_READY[0] == 0x55)
                    {
                        // Check Password
                        oSerial.SendData(CMD_ISP, false);
                        oSerial.CheckComPortBuffSize(1, 10000);
                        oSerial.ReadData(ref SB_READY, 1, 800);
                    }
                    else if (SB_READY[0] == 0xAA)
                        break;
                }

                if (SB_READY[0] != 0xAA) return false;

                // 126 blocks stepping down by 512 from 0xFA00 end at 0xFA00 - 125*512 = 0,
                // covering offsets 0 through 0xFBFF.
                int baseAddr = 0xFA00;
                int D_flag = 1;
                int Fill_Cnt = 0;
                int ProgressCount = 0;

                // Raised by 2 here because each pass lowers bytes 1 and 3 by 2 before use. The
                // first block goes out with 0xFA and 0xFB, the second with 0xF8 and 0xF9, and the
                // last with 0x00 and 0x01.
                data[1] = unchecked((byte)(data[1] + 2));
                data[3] = unchecked((byte)(data[3] + 2));

                FUprogressBar.Maximum = 126;
                ProgressBar fup = FUprogressBar;
                int fUprogressBar;
                FUprogressBar.Minimum = fUprogressBar = 0;
                fup.Value = fUprogressBar;
                ProgressCount = checked(FUprogressBar.Maximum - FUprogressBar.Minimum);

                for (int offset = 0; offset < FUprogressBar.Maximum; offset++, baseAddr -= 512)
                {
                    // Same skip rule as UpdateLD960 over 512 bytes: with RDmode set, all-zero
                    // blocks are skipped; with it clear, every block is sent.
                    if ((RDmode == true) && (Fill_Cnt < 3))
                    {
                        D_flag = 0;
                        // Check for non-empty data
                        for (int i = 0; i <= 511; i++)
                        {
                            data[i + 5] = Bin[checked(baseAddr + i)];
                            if (data[i + 5] != 0)
                                D_flag = 1;
                        }
                    }
                    else
                    {
                        Fill_Cnt = checked(Fill_Cnt + 1);
                        for (int i = 0; i <= 511; i++) data[(int)(i + 5)] = Bin[checked(baseAddr + i)];
                    }

                    FUprogressBar.Value = checked(FUprogressBar.Value + 1);

                    // These are lowered even for skipped blocks, so the header stays matched to
                    // baseAddr.
                    data[1] = unchecked((byte)(data[1] - 2));
                    data[3] = unchecked((byte)(data[3] - 2));
                    if (D_flag == 0)
                    {
                        D_flag = 1;
                        ProgressCount = checked(ProgressCount - 1);
                        FUprogressBar.Minimum = checked(FUprogressBar.Minimum + 1);
                        System.Windows.Forms.Application.DoEvents();
                    }
                    else
                    {

                        // A first failure starts the retry loop. The while condition makes
                        // attempts two to six, errcount counts failures 1 to 4 inside it, and a
                        // fifth failure in the loop returns false. A success at any attempt moves
                        // on.
                        if (oSerial.Check_return(data, 170, 1) == false)
                        {
                            int errcount = 0;
                            while (oSerial.Check_return(data, 170, 1) == false)
                            {
                                if (errcount < 4)
                                    errcount = checked(errcount + 1);
                                else
                                    return false;
                            }
                        }
                    }
                    // Same percentage rule as UpdateLD960, over 126 blocks, without sStatus
                    // appended.
                    label10.Text = TextTable.GetString(24278) + checked((FUprogressBar.Value - FUprogressBar.Minimum) * 100 / ProgressCount) + TextTable.GetString(0);
                    Application.DoEvents();
                }

                // No boot command follows; reaching here with every block accepted counts as
                // success.
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                oSerial.Close();
            }
        }

        /// <summary>
        /// Flashes 1984 blocks of 256 bytes from offset 0x7FF00 down to 0x4000, with three-byte
        /// addresses, so Bin must hold at least 0x80000 bytes. The loader is expected at 115200.
        /// The fallback sends a TextTable entry and the entry sequence at the user's rate, then
        /// reopens at 115200 and repeats the probe. The password is checked through Check_return,
        /// and a boot command ends the transfer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool UpdateLCM960(byte[] Bin)
        {
            var oSerial = new CSerial();
            var PassBoot = new[] { (byte)0x02, (byte)0x55, (byte)0xAA };
            var PassWord = new[] { (byte)0x00, (byte)0x55, (byte)0xAA };
            var BOOT = new[] { (byte)0x05, (byte)0x55, (byte)0xAA };
            var ENTER_SB = new[] { (byte)0x1D, (byte)0x49, (byte)0x80, (byte)0x4C, (byte)0x41, (byte)0x42, (byte)0x41, (byte)0x55, (byte)0x4C, (byte)0x41, (byte)0x42, (byte)0x41, (byte)0x55 };
            try
            {
                string strCOM = COMselect_CB.Text.Substring(0, COMselect_CB.Text.IndexOf(' '));
                label10.Text = TextTable.GetString(22860);
                // BootPass stays true when the first probe succeeds, so the fallback is skipped
                // and control passes straight to the password check.
                bool BootPass = true;

                if (oSerial.Open(strCOM, 115200) == false) return false;

                oSerial.ClearComPortBuff();
                if (oSerial.Check_return(PassBoot, 170, 1) == false)
                {
                    oSerial.Close();
                    oSerial.Open(strCOM, DeviceToolkit.ToInt(Baudselect_CB.Text));
                    oSerial.SendData(DeviceToolkit.ToByteArray(TextTable.GetString(24574)), false);
                    oSerial.ClearComPortBuff();
                    // The assignment in the condition stores the entry sequence's result; if it
                    // fails, BootPass is false and the method returns below without reopening at
                    // 115200.
                    if (BootPass = oSerial.Check_return(ENTER_SB, 170, 1))
                    {
                        oSerial.Close();
                        oSerial.Open(strCOM, 115200);
                        // The device gets two seconds after the reopen at 115200, and the repeated
                        // probe then decides BootPass.
                        Thread.Sleep(2000);
                        BootPass = oSerial.Check_return(PassBoot, 170, 1);
                    }
                }

                if (BootPass == false)
                    return false;
                label10.Text = TextTable.GetString(24068);
                // Unlike the LD and LM routines, the password reply is not read and compared here;
                // Check_return alone decides.
                BootPass = BootPass && oSerial.Check_return(PassWord, 170, 5);
                if (BootPass == false)
                    return false;

                byte[] data = new byte[262];
                data[0] = 0x01;
                data[1] = 0x55;
                data[2] = 0xAA;
                // 524032 is 0x7FF00; after 1983 steps of 256, the last block starts at 524032 -
                // 507648 = 16384, which is 0x4000.
                int baseAddr = 524032;
                int D_flag = 1;
                int Fill_Cnt = 0;
                int ProgressCount = 0;
                FUprogressBar.Maximum = 1984;
                ProgressBar FUProgressBar = FUprogressBar;
                int fUprogressBar;
                FUprogressBar.Minimum = fUprogressBar = 0;
                FUProgressBar.Value = fUprogressBar;
                ProgressCount = checked(FUprogressBar.Maximum - FUprogressBar.Minimum);
                for (int offset = 0; offset < FUprogressBar.Maximum; offset++, baseAddr -= 256)
                {
                    if ((RDmode == true) && (Fill_Cnt < 3))
                    {
                        D_flag = 0;
                        // Check for non-empty data
                        for (int i = 0; i <= 255; i++)
                        {
                            data[i + 6] = Bin[checked(baseAddr + i)];
                            if (data[i + 6] != 0)
                                D_flag = 1;
                        }
                    }
                    else
                    {
                        Fill_Cnt = checked(Fill_Cnt + 1);
                        for (int i = 0; i <= 255; i++) data[(int)(i + 6)] = Bin[checked(baseAddr + i)];
                    }

                    FUProgressBar = FUprogressBar;
                    fUprogressBar = FUProgressBar.Value;
                    FUProgressBar.Value = checked(fUprogressBar + 1);

                    if (D_flag == 0)
                    {
                        D_flag = 1;
                        ProgressCount = checked(ProgressCount - 1);
                        FUProgressBar = FUprogressBar;
                        fUprogressBar = FUProgressBar.Minimum;
                        FUProgressBar.Minimum = checked(fUprogressBar + 1);
                        Application.DoEvents();
                    }
                    else
                    {
                        // For the first block, bytes 3 to 5 are 0x07, 0xFF and 0x00.
                        data[3] = (byte)(baseAddr >> 16);
                        data[4] = (byte)(baseAddr >> 8);
                        data[5] = (byte)baseAddr;
                        // Three attempts per block, as in UpdateLD960.
                        int errcount = 0;
                        while (true)
                        {
                            if (oSerial.Check_return(data, 170, 1))
                            {
                                break;
                            }

                            if (errcount == 2) return false;
                            errcount = checked(errcount + 1);
                        }
                    }

                    label10.Text = TextTable.GetString(24278) + checked((FUprogressBar.Value - FUprogressBar.Minimum) * 100 / ProgressCount) + TextTable.GetString(0);
                    Application.DoEvents();
                }

                // The boot command follows at once, without the 10 ms pause used by UpdateLD960
                // and the LM routines.
                return oSerial.Check_return(BOOT, 170, 1);
            }
            catch
            {
                return false;
            }
            finally
            {
                oSerial.Close();
            }
        }

        /// <summary>
        /// Same handshake, frame, skip rule and retries as UpdateLCM960, but the range comes from
        /// the image length: blocks start at Bin.Length - 256, step down, and cover the top 31/32
        /// of the image. A 0x80000-byte image gives exactly UpdateLCM960's 1984 blocks from
        /// 0x7FF00.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool UpdateTD620(byte[] Bin)
        {
            var oSerial = new CSerial();
            var PassBoot = new[] { (byte)0x02, (byte)0x55, (byte)0xAA };
            var PassWord = new[] { (byte)0x00, (byte)0x55, (byte)0xAA };
            var BOOT = new[] { (byte)0x05, (byte)0x55, (byte)0xAA };
            var ENTER_SB = new[] { (byte)0x1D, (byte)0x49, (byte)0x80, (byte)0x4C, (byte)0x41, (byte)0x42, (byte)0x41, (byte)0x55, (byte)0x4C, (byte)0x41, (byte)0x42, (byte)0x41, (byte)0x55 };
            try
            {
                string strCOM = COMselect_CB.Text.Substring(0, COMselect_CB.Text.IndexOf(' '));
                label10.Text = TextTable.GetString(22860);
                bool BootPass = true;

                if (oSerial.Open(strCOM, 115200) == false) return false;

                oSerial.ClearComPortBuff();
                if (oSerial.Check_return(PassBoot, 170, 1) == false)
                {
                    oSerial.Close();
                    oSerial.Open(strCOM, DeviceToolkit.ToInt(Baudselect_CB.Text));
                    oSerial.SendData(DeviceToolkit.ToByteArray(TextTable.GetString(24574)), false);
                    oSerial.ClearComPortBuff();
                    if (BootPass = oSerial.Check_return(ENTER_SB, 170, 1))
                    {
                        oSerial.Close();
                        oSerial.Open(strCOM, 115200);
                        Thread.Sleep(2000);
                        BootPass = oSerial.Check_return(PassBoot, 170, 1);
                    }
                }

                if (BootPass == false)
                    return false;
                label10.Text = TextTable.GetString(24068);
                BootPass = BootPass && oSerial.Check_return(PassWord, 170, 5);
                if (BootPass == false)
                    return false;

                byte[] data = new byte[262];
                data[0] = 0x01;
                data[1] = 0x55;
                data[2] = 0xAA;
                // Starting at Bin.Length - 256 makes the first block the image's last 256 bytes.
                int baseAddr = Bin.Length - 256;
                int D_flag = 1;
                int Fill_Cnt = 0;
                int ProgressCount = 0;
                // Length * 31 / 0x2000 equals (Length / 256) * 31 / 32. Example: a 0x20000-byte
                // image gives 131072 * 31 / 8192 = 496 blocks, from 0x1FF00 down to 0x1FF00 -
                // 495*256 = 0x1000, so the lowest 0x1000 bytes are not sent.
                FUprogressBar.Maximum = Bin.Length * 31 / 0x2000;
                ProgressBar FUProgressBar = FUprogressBar;
                int fUprogressBar;
                FUprogressBar.Minimum = fUprogressBar = 0;
                FUProgressBar.Value = fUprogressBar;
                ProgressCount = checked(FUprogressBar.Maximum - FUprogressBar.Minimum);
                for (int offset = 0; offset < FUprogressBar.Maximum; offset++, baseAddr -= 256)
                {
                    if ((RDmode == true) && (Fill_Cnt < 3))
                    {
                        D_flag = 0;
                        // Check for non-empty data
                        for (int i = 0; i <= 255; i++)
                        {
                            data[i + 6] = Bin[checked(baseAddr + i)];
                            if (data[i + 6] != 0)
                                D_flag = 1;
                        }
                    }
                    else
                    {
                        Fill_Cnt = checked(Fill_Cnt + 1);
                        for (int i = 0; i <= 255; i++) data[(int)(i + 6)] = Bin[checked(baseAddr + i)];
                    }

                    FUProgressBar = FUprogressBar;
                    fUprogressBar = FUProgressBar.Value;
                    FUProgressBar.Value = checked(fUprogressBar + 1);

                    if (D_flag == 0)
                    {
                        D_flag = 1;
                        ProgressCount = checked(ProgressCount - 1);
                        FUProgressBar = FUprogressBar;
                        fUprogressBar = FUProgressBar.Minimum;
                        FUProgressBar.Minimum = checked(fUprogressBar + 1);
                        Application.DoEvents();
                    }
                    else
                    {
                        // The address bytes come from the same baseAddr used to copy the data, so
                        // the header and payload of each frame refer to the same offset.
                        data[3] = (byte)(baseAddr >> 16);
                        data[4] = (byte)(baseAddr >> 8);
                        data[5] = (byte)baseAddr;
                        int errcount = 0;
                        while (true)
                        {
                            if (oSerial.Check_return(data, 170, 1))
                            {
                                break;
                            }

                            if (errcount == 2) return false;
                            errcount = checked(errcount + 1);
                        }
                    }

                    // The percentage counts only sent blocks, as in UpdateLD960.
                    label10.Text = TextTable.GetString(24278) + checked((FUprogressBar.Value - FUprogressBar.Minimum) * 100 / ProgressCount) + TextTable.GetString(0);
                    Application.DoEvents();
                }

                // Success depends on the boot command's result, as in UpdateLCM960.
                return oSerial.Check_return(BOOT, 170, 1);
            }
            catch
            {
                return false;
            }
            finally
            {
                oSerial.Close();
            }
        }
    }
}
