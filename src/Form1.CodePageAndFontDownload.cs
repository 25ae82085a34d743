/*
 * Sends code-page tables, a font image and a BIDI table to a device on a serial port, and
 * reflashes an LD960 bootloader. Each routine takes data from a chosen file or an embedded
 * resource and opens the port named by the first word of COMselect_CB. It then puts the device
 * into a receive state, either by erasing flash sectors (model "LM-930") or by a handshake that
 * depends on Firmware_type. Data is streamed in fixed-size blocks, each of which must be answered
 * with 0xAA. FUprogressBar, label10, sStatus and bError are shared form state, and each routine
 * closes its own CSerial in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Management;
using System.IO.Compression;


namespace VFD_Setup
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Downloads up to five code-page tables in a fixed order, or only the first when DownCW_CK
        /// is checked. The controls are disabled during the run and re-enabled in finally. An
        /// exception has no catch here, so it leaves bFailed false and shows no message.
        /// </summary>
        private void DownCW_Bt_Click(object sender, EventArgs e)
        {
            // Set before each early return inside try; the finally block reads it to decide
            // whether to set bError and show the failure message.
            bool bFailed = false;
            byte[] bData = null;
            CSerial Serial = new CSerial();
            try
            {
                this.AllEnabled(false);

                // Slot 0 holds the file picked in the dialog, and slots 1 to 4 hold sibling files
                // matched by name. An empty slot means the matching embedded resource is sent for
                // that table.
                string[] Filepath = new string[] { "", "", "", "", "" };
                bool is_Custom_Path = Directory.Exists(Application.StartupPath + "\\Customized");
                // The dialog is offered when a Customized folder exists and CK_Auto_C_F is
                // unchecked, or when any .bin file sits in the startup folder. Otherwise every
                // slot stays empty and only embedded resources are sent.
                if ((!CK_Auto_C_F.Checked && is_Custom_Path)
                    || (Directory.GetFiles(Application.StartupPath, "*.bin").Length != 0))
                {
                    OpenFileDialog openFileDialog1 = new OpenFileDialog();
                    openFileDialog1.InitialDirectory = Application.StartupPath + ((is_Custom_Path) ? "\\Customized" : "");
                    openFileDialog1.Filter = "Codepage_Files|Codepage_*.bin";
                    openFileDialog1.Title = "Select Codepage File";

                    openFileDialog1.ShowDialog();

                    // A cancelled dialog leaves FileName empty. The method then returns through
                    // finally with bFailed false, so controls come back and no error is shown.
                    if (openFileDialog1.FileName.Length > 0)
                    {
                        Filepath[0] = openFileDialog1.FileName;
                        // Cutting the safe file name off the full path leaves the folder with its
                        // trailing separator, and that folder is searched for the other tables.
                        string Filefolder = openFileDialog1.FileName.Substring(0, openFileDialog1.FileName.LastIndexOf(openFileDialog1.SafeFileName));
                        string[] strFiles = Directory.GetFiles(Filefolder, "*.bin");
                        for (int i = 0; i < strFiles.Length; i++)
                        {
                            // Matching is by substring, so a later file whose name contains the
                            // same tag overwrites an earlier one. The picked file can also land in
                            // one of these slots if its name matches.
                            if (strFiles[i].Contains("Codepage_106")) Filepath[1] = strFiles[i];
                            else if (strFiles[i].Contains("Codepage_107")) Filepath[2] = strFiles[i];
                            else if (strFiles[i].Contains("Codepage_134")) Filepath[3] = strFiles[i];
                            else if (strFiles[i].Contains("Codepage_949")) Filepath[4] = strFiles[i];
                        }
                    }
                    else
                        return;
                }

                // step is the number of 256-byte blocks sent for the current table. 0xC0 is 192
                // blocks, which is 49152 bytes.
                int step = 0xC0;
                double dStep = 0;
                int iTotalStep = 0;
                // Sizes the first table from the chosen file by testing only even-numbered blocks
                // and stopping at the first all-zero one. Each non-empty even block counts two.
                // For example, a 1024-byte file gives iStep256 = 4; if blocks 0 and 2 both hold a
                // non-zero byte, iTotalStep becomes 4.
                if (Filepath[0].Length > 0)
                {
                    FileStream stream = new FileStream(Filepath[0],FileMode.Open,FileAccess.Read);
                    bData = new byte[stream.Length];
                    stream.Read(bData, 0, (int)stream.Length);
                    stream.Close();
                    iTotalStep = 0;
                    int iStep256 = bData.Length / 256;
                    int iHasData = 0;
                    for (int j = 0; j < iStep256; j += 2)
                    {
                        iHasData = 0;
                        for (int k = 0; k < 256; k++)
                            if (bData[j * 256 + k] != 0x00)
                            {
                                iHasData = 1;
                                break;
                            }
                        if (iHasData != 0)
                            iTotalStep += 2;
                        else
                            break;
                    }
                }
                else
                    iTotalStep = 0x50;               

                // 768 is four tables of 0xC0 blocks. With the default first table, the full run is
                // therefore 768 + 80 = 848 steps.
                FUprogressBar.Maximum = (DownCW_CK.Checked)?iTotalStep:768 + iTotalStep;
                FUprogressBar.Minimum = 0;
                FUprogressBar.Value = 0;
                byte[] bDptr = new byte[] { 0x1C, 0xBD, 0xF1 };
                uint uiAddress = 0x10000;
                uint uiEndAddress = 0x11000;                
                label10.Text = "Initial procedure ";

                // The loop index k selects both the Filepath slot and the switch case, so the slot
                // order must match the table order.
                for (int k = 0; k < 5; k++)
                {                    
                    // The port name is the combo text up to the first space; an entry without one,
                    // such as "Auto", is taken whole and fails to open.
                    string strComdev = COMselect_CB.Text.Split(' ')[0];
                    string sModelname = Model_CB.SelectedItem.ToString();

                    Application.DoEvents();
                    switch (k)
                    {
                        // For every model other than LM-930, bDptr is the command sent before
                        // streaming. For LM-930 it is replaced by a sector-erase header, and
                        // uiAddress and uiEndAddress give the flash range for this table.
                        case 0:
                            step = iTotalStep;
                            bDptr = new byte[] { 0x1C, 0xBC };

                            if (Model_CB.SelectedItem.ToString() == "LM-930")
                            {
                                bDptr = new byte[] { 0x1D, (byte)'I', 0xA0, 0x20, 0x00, 0x00, 0x00 };
                                uiAddress = 0x10000;
                                uiEndAddress = 0x20000;
                            }
                            sStatus = "CP106...";
                            // When a file is named, bData is left null here and filled from the
                            // file just below.
                            bData = (Filepath[k].Length > 0) ? null : VFD_Setup.Properties.Resources.Codepage_107;
                            break;
                        case 1:
                            step = 0xC0;
                            bDptr = new byte[] { 0x1C, 0xBD, 0xF1 };
                            if (Model_CB.SelectedItem.ToString() == "LM-930")
                            {
                                bDptr = new byte[] { 0x1D, (byte)'I', 0xA0, 0x20, 0x00, 0x00, 0x00 };
                                uiAddress = 0x30000;
                                uiEndAddress = 0x3C000;
                            }
                            sStatus = "CP107...";
                            bData = (Filepath[k].Length > 0) ? null : VFD_Setup.Properties.Resources.CP950;
                            break;
                        case 2:
                            step = 0xC0;
                            bDptr = new byte[] { 0x1C, 0xBD, 0xF2 };
                            if (Model_CB.SelectedItem.ToString() == "LM-930")
                            {
                                bDptr = new byte[] { 0x1D, (byte)'I', 0xA0, 0x20, 0x00, 0x00, 0x00 };
                                uiAddress = 0x3C000;
                                uiEndAddress = 0x48000;

                            }
                            sStatus = "CP134...";
                            bData = (Filepath[k].Length > 0) ? null : VFD_Setup.Properties.Resources.CP936;
                            break;
                        case 3:
                            step = 0xC0;
                            bDptr = new byte[] { 0x1C, 0xBD, 0xF3 };
                            if (Model_CB.SelectedItem.ToString() == "LM-930")
                            {
                                bDptr = new byte[] { 0x1D, (byte)'I', 0xA0, 0x20, 0x00, 0x00, 0x00 };
                                uiAddress = 0x48000;
                                uiEndAddress = 0x54000;
                            }
                            sStatus = "CP126...";
                            bData = (Filepath[k].Length > 0) ? null : VFD_Setup.Properties.Resources.CP949;
                            break;
                        case 4:
                            step = 0xC0;
                            bDptr = new byte[] { 0x1C, 0xBD, 0xF4 };
                            if (sModelname == "LM-930")
                            {
                                bDptr = new byte[] { 0x1D, (byte)'I', 0xA0, 0x20, 0x00, 0x00, 0x00 };
                                uiAddress = 0x54000;
                                uiEndAddress = 0x60000;
                            }
                            sStatus = "CP128...";
                            bData = (Filepath[k].Length > 0) ? null : VFD_Setup.Properties.Resources.CP932;
                            break;
                    }
                    // Reads the whole file with a single Read call into a buffer sized to the
                    // stream length.
                    if (Filepath[k].Length > 0)
                    {
                        FileStream stream = new FileStream(Filepath[k], FileMode.Open, FileAccess.Read);
                        bData = new byte[stream.Length];
                        stream.Read(bData, 0, (int)stream.Length);
                        stream.Close();
                    }

                    // The port is reopened at the user-selected baud rate for every table, because
                    // it is closed at the end of each pass.
                    Serial.Open(strComdev, DeviceToolkit.ToInt(Baudselect_CB.Text));
                    if (sModelname == "LM-930")
                    {
                        if (uiAddress == 0x00 || uiEndAddress == 0x00)
                        {
                            bFailed = true;
                            return;
                        }
                        // Sends one erase command per 4096-byte sector from uiAddress up to, but
                        // not including, uiEndAddress. For example, 0x10000 to 0x20000 takes 16 commands,
                        // and each must be answered with 0xAA within 5 s.
                        for (uint i = uiAddress; i < uiEndAddress; i += 4096)
                        {
                            // Bytes 4 to 6 carry the sector address high byte first. For example,
                            // i = 0x13000 gives 0x01, 0x30, 0x00.
                            bDptr[4] = (byte)(i >> 16);
                            bDptr[5] = (byte)(i >> 8);
                            bDptr[6] = (byte)(i);
                            Serial.SendData(bDptr, false);
                            if (Serial.ReadByte(1, 5000)[0] != 0xAA)
                            {
                                bFailed = true;
                                return;
                            }
                        }
                    }
                    else
                    {
                        // For Firmware_type 0 or 4, bDptr is sent at the user baud rate, and the
                        // port is then reopened at 115200, where 7E 3D 01 7F must get 0xAA.
                        if (Firmware_type == 0 || Firmware_type == 4)
                        {
                            Serial.SendData(bDptr, false);
                            Serial.Close();
                            Thread.Sleep(500);
                            Serial.Open(strComdev, 115200);
                            if (!Serial.Check_return(DeviceToolkit.ToByteArray("7E 3D 01 7F"), 0xAA, 1))
                            {
                                bFailed = true;
                                return;
                            }
                        }
                        else if (Firmware_type == 5)//6501
                        {
                            if (!Serial.Check_return(DeviceToolkit.ToByteArray("7E 3D 81 7F"), 0xAA, 1))
                            {
                                bFailed = true;
                                return;
                            }                            
                            Serial.Close();
                            Thread.Sleep(150);
                            Serial.Open(strComdev, 115200);
                            Serial.SendData(bDptr, false);
                        }
                        else
                        {
                            // Any other firmware type expects 0x5F instead of 0xAA to 7E 3D 02 7F
                            // before reopening the port and sending bDptr.
                            if (!Serial.Check_return(DeviceToolkit.ToByteArray("7E 3D 02 7F"), 0x5F, 1))
                            {
                                bFailed = true;
                                return;
                            }
                            Serial.Close();
                            Thread.Sleep(150);
                            Serial.Open();
                            Serial.SendData(bDptr, false);                            
                        }                        
                    }

                    byte bCprg_Ret = 0x00;
                    // A write header whose bytes 4 to 6 take the target address. It is sent before
                    // each block only for LM-930.
                    bDptr = new byte[] { 0x1D, (byte)'I', 0xA0, 0x02, 0x00, 0x00, 0x00 };

                    // lm-930 need to send new command.
                    uint uiAddr = uiAddress;
                    // bData must hold at least 256 × step bytes, because block i is read from
                    // offset 256 × i. For LM-930, table 1's range 0x30000 to 0x3C000 is 0xC000 =
                    // 192 × 256 bytes, so it matches step = 0xC0.
                    for (int i = 0; i < step; i++)
                    {
                        if (sModelname == "LM-930")
                        {
                            bDptr[4] = (byte)(uiAddr >> 16);
                            bDptr[5] = (byte)(uiAddr >> 8);
                            // The low address byte is zero because uiAddr starts on a sector
                            // boundary and advances by 0x100 per block.
                            bDptr[6] = (byte)0x00;
                            uiAddr += 0x100;
                            Serial.SendData(bDptr, false);
                        }
                        Serial.ComPortWrite(bData, 256 * i, 256);
                        bCprg_Ret = Serial.ReadByte(1, 1000)[0];
                        // 0xBB from the unit ends the current table early with no error. Any reply
                        // other than 0xAA or 0xBB fails the whole download, and no further table
                        // is sent.
                        if (bCprg_Ret == 0xBB)
                        {
                            break;
                        }
                        else if (bCprg_Ret != 0xAA)
                        {
                            bFailed = true;
                            return;
                        }
                        else
                        {
                            FUprogressBar.Value++;
                            // The percentage is computed in integer arithmetic before conversion,
                            // so it only shows whole numbers. For example, 100 × 100 / 848 gives
                            // 11.
                            dStep = (FUprogressBar.Value * 100 / FUprogressBar.Maximum);
                            label10.Text = "Code " + dStep.ToString() + "% " + sStatus;
                            Application.DoEvents();
                        }
                    }
                    // The port is closed and the buffer released after each table, so the next
                    // pass starts with a fresh open and a new handshake.
                    Serial.Close();
                    Thread.Sleep(200);
                    bData = null;
                    GC.Collect(); 
                    Application.DoEvents();
                    // With DownCW_CK checked, only the first table is sent, which matches the
                    // smaller progress maximum set above.
                    if (DownCW_CK.Checked)
                        break;
                }
            }
            finally
            {
                // Runs on every exit, including cancel, failure and exception. It resets the
                // progress bar, label and sStatus, and re-enables the controls.
                bData = null;
                GC.Collect();
                Serial.Close();
                this.FUprogressBar.Value = 0;
                label10.Text = "Download...";
                Application.DoEvents();
                sStatus = string.Empty;
                this.AllEnabled(true);
                Application.DoEvents();
                if (bFailed)
                {
                    bError = true;
                    label10.Text = "Uh-oh! Please check the file or connection.";

                    MessageBox.Show("Please check file or connection.");
                }
            }         
        }        

        /// <summary>
        /// Reverses the bit order of a byte: bit i of the input becomes bit 7 − i. Bit 0 is added
        /// first and shifted left seven more times. For example, 0x01 gives 0x80, and 0xC0 gives
        /// 0x03.
        /// </summary>
        private byte HL_to_LH_Byte(byte Data)
        {
            byte Value = 0;
            for (int i = 0; i < 8; i++)
            {
                Value = (byte)(Value << 1);
                if (((Data >> i) & 0x01) == 0x01)
                    Value = (byte)(Value + 1);
            }            
            return Value;
        }
        /// <summary>
        /// Downloads a font image to flash and, for LM-930 only, follows a successful send with the
        /// BIDI table update.
        /// </summary>
        private void DownFont_Bt_Click(object sender, EventArgs e)
        {
            bool bFailed = false;
            bool bSent = false;
            byte[] bData = null;
            CSerial Serial = new CSerial();

            this.FUprogressBar.Minimum = 0;
            this.FUprogressBar.Value = 0;
            // 0x2000 blocks of 256 bytes is 2 MB. This is the default size, and the LM-930 branch
            // only lowers it for a 1 MB image.
            this.FUprogressBar.Maximum = 0x2000;
            try
            {
                label10.Text = "Initial procedure ";

                Application.DoEvents(); 
                this.AllEnabled(false);

                double dProcess = 0;
                // iFontWord comes from textBox06 and only affects whether the extra 115200
                // handshake below is performed.
                int iFontWord = DeviceToolkit.ToInt(this.textBox06.Text);

                // Only whether this count is non-zero is used, as the test for showing the dialog.
                int iFileCount = Directory.GetFiles(Application.StartupPath, "*.bin").Length
                                + Directory.GetFiles(Application.StartupPath, "*.bin").Length;
                bool is_Custom_Path = Directory.Exists(Application.StartupPath + @"\Customized");
                if ((!CK_Auto_C_F.Checked && is_Custom_Path) || (iFileCount > 0))
                {
                    OpenFileDialog openFileDialog1 = new OpenFileDialog();
                    openFileDialog1.InitialDirectory = Application.StartupPath + ((is_Custom_Path) ? "\\Customized" : "");
                    openFileDialog1.Filter = "Font_Files|Font_*.bin";
                    openFileDialog1.Title = "Select Codepage File";
                    openFileDialog1.ShowDialog();
                    if (openFileDialog1.FileName.Length > 0)
                    {
                        FileStream stream = new FileStream(openFileDialog1.FileName, FileMode.Open, FileAccess.Read);
                        bData = new byte[stream.Length];
                        stream.Read(bData, 0, (int)stream.Length);
                        stream.Close();
                    }
                    else
                        return;
                }
                // When the dialog was not offered, the embedded default font is sent.
                if (bData == null)
                    bData = VFD_Setup.Properties.Resources.LCM_Unicode_16x16_110;

                uint Address = 0x100000;
                uint Address_End = 0x300000; 
                Thread.Sleep(500);
                Application.DoEvents();
                // An entry without a space, such as "Auto", is taken whole and fails to open.
                string strComdev = this.COMselect_CB.Text.Split(' ')[0];
                // A failed open is reported through bFailed, so finally shows the message.
                if (!Serial.Open(strComdev, DeviceToolkit.ToInt(this.Baudselect_CB.Text)))
                {
                    bFailed = true;
                    return;
                }
                if(Model_CB.SelectedItem.ToString() == "LM-930")
                {
                    // A 1 MB font is 0x1000 blocks of 256 bytes; any other size is sent as 0x2000.
                    if (bData.Length == 0x100000)
                        FUprogressBar.Maximum = 0x1000;
                    // Erases 0x100000 up to 0x300000 in 64 KB steps. That is 0x200000 / 0x10000 =
                    // 32 commands, and each needs 0xAA within 5 s.
                    byte[] bErase = new byte[] { 0x1D, (byte)'I', 0xA0, 0xD8, 0x00, 0x00, 0x00 };
                    for (uint i = Address; i < Address_End; i += 0x10000)
                    {
                        bErase[4] = (byte)(i >> 16);
                        bErase[5] = (byte)(i >> 8);
                        bErase[6] = (byte)(i);
                        Serial.SendData(bErase, false);
                        if (Serial.ReadByte(1, 5000)[0] != 0xAA)
                        {
                            bFailed = true;
                            return;
                        }
                        label10.Text = "Verify procedure ";
                        Application.DoEvents();
                    }
                }
                else
                {
                    // Models other than LM-930 get a settings command, a 1 s pause, and then one
                    // of two download commands chosen by the image size.
                    Serial.SendData(CMD.sSetSetting_LCM, false);
                    Thread.Sleep(1000);
                    if (bData.Length == 0x100000)
                    {
                        FUprogressBar.Maximum = 0x1000;
                        Serial.SendData(CMD.DownloadFont_LCM2, false);
                    }
                    else
                    {
                        FUprogressBar.Maximum = 0x2000;
                        Serial.SendData(CMD.DownloadFont_LCM, false);
                    }
                    label10.Text = "Verify procedure ";
                    // The condition holds when Firmware_type is 0 or iFontWord is above 130000. In
                    // that case the port is reopened at 115200 and 7E 3D 01 7F is sent. The
                    // replies read here, each with a 40 s timeout, are not checked.
                    if (!(Firmware_type != 0 && iFontWord <= 130000) || iFontWord == 657300)
                    {
                        Serial.Close();
                        Thread.Sleep(300);
                        Serial.Open(strComdev, 115200);
                        Serial.SendData(DeviceToolkit.ToByteArray("7E 3D 01 7F"), false);
                        Serial.ReadByte(1, 40000);
                    }
                    Serial.ReadByte(1, 40000);
                }

                byte[] bDptr = new byte[] { 0x1D, (byte)'I', 0xA0, 0x02, 0x00, 0x00, 0x00 };

                uint Address_temp = Address;
                // The loop bound is the progress bar maximum, set from the font's size above.
                for (int i = 0; i < FUprogressBar.Maximum; ++i)
                {
                    if (Model_CB.SelectedItem.ToString() == "LM-930")
                    {
                        bDptr[4] = (byte)(Address_temp >> 16);
                        bDptr[5] = (byte)(Address_temp >> 8);
                        bDptr[6] = (byte)(Address_temp);
                        Address_temp += 0x100;
                        Serial.SendData(bDptr, false);
                    }
                    // bData must hold 256 × Maximum bytes. For example, a 2 MB image gives 0x2000
                    // blocks, which fill the erased range exactly.
                    Serial.ComPortWrite(bData, 256 * i, 256);
                    // A missing 0xAA stops the loop, but the label still shows "Finish..." and
                    // bSent is still set. bFailed then shows the error and skips the BIDI update.
                    if(Serial.ReadByte(1, 1000)[0] != 0xAA)
                    {
                        bFailed = true;
                        break;
                    }
                    FUprogressBar.Value++;
                    // Double division gives two decimal places. For example, after 1 of 0x2000
                    // blocks the label reads 0.01%.
                    dProcess = ((double)FUprogressBar.Value * 100 / FUprogressBar.Maximum);
                    label10.Text = "Code " + dProcess.ToString("0.00") + "% ";
                    Application.DoEvents();
                }
                label10.Text = "Finish...";
                bSent = true;
                Application.DoEvents();
            }
            finally
            {
                bData = null;
                GC.Collect();
                Serial.Close();
                this.FUprogressBar.Value = 0;
                this.AllEnabled(true);
                Application.DoEvents();
                if (bFailed)
                {
                    bError = true;
                    MessageBox.Show("Please check file or connection.");
                }
                else
                {
                    if(bSent && Model_CB.SelectedItem.ToString() == "LM-930")
                    {
                        // The BIDI table is written only after a font download that was sent and
                        // did not fail, so not after a cancelled file dialog.
                        LM930_BIID_Update();
                    }
                }
            }         
        }

        /// <summary>
        /// Erases at 0xE0000 and writes 256 blocks of 256 bytes from the BIDI resource up to
        /// 0xF0000. The resource must therefore hold at least 65536 bytes.
        /// </summary>
        bool LM930_BIID_Update()
        {
            bool Download_Failed = false;
            CSerial Serial = new CSerial();
            byte[] bDptr = new byte[] { 0x1D, (byte)'I', 0xA0, 0xD8, 0x0E, 0x00, 0x00 };
            byte[] Data_HDR = new byte[] { 0x1D, (byte)'I', 0xA0, 0x02, 0x00, 0x00, 0x00 };
            byte[] data = VFD_Setup.Properties.Resources.BIDI;
            this.FUprogressBar.Minimum = 0;
            this.FUprogressBar.Value = 0;
            this.FUprogressBar.Maximum = 0x100;
            double dProcess = 0;
            uint Address = 0xE0000;
            try
            {
                // A port entry with no space makes Substring throw. The catch turns that into a
                // failure, so the message box is shown.
                string strComdev = this.COMselect_CB.Text.Substring(0, this.COMselect_CB.Text.IndexOf(' '));
                Serial.Open(strComdev, DeviceToolkit.ToInt(this.Baudselect_CB.Text));
                // Disables the controls again, after the font routine's finally has re-enabled
                // them; this method's own finally re-enables them at the end.
                this.AllEnabled(false);
                Application.DoEvents();
                Serial.SendData(bDptr, false);

                if (Serial.ReadByte(1, 5000)[0] != 0xAA)
                {
                    Download_Failed = true;
                    return false;
                }
                label10.Text = "BI-ID...";
                Application.DoEvents();

                uint Address_temp = Address;
                for (int i = 0; i < 256; i++)
                {
                    // The header is rebuilt for each block. For example, block 1 targets 0xE0100,
                    // which is sent as 0x0E, 0x01, 0x00.
                    Data_HDR[4] = (byte)(Address_temp >> 16);
                    Data_HDR[5] = (byte)(Address_temp >> 8);
                    Data_HDR[6] = (byte)(Address_temp);
                    Address_temp += 0x100;

                    Serial.SendData(Data_HDR, false);
                    Serial.ComPortWrite(data, 256 * i, 256);
                    if (Serial.ReadByte(1, 1000)[0] != 0xAA)
                    {
                        Download_Failed = true;
                        break;
                    }
                    FUprogressBar.Value++;
                    dProcess = ((double)FUprogressBar.Value * 100 / FUprogressBar.Maximum);
                    label10.Text = "BIDI " + dProcess.ToString("0.00") + "% ";
                    Application.DoEvents();
                }
                label10.Text = "Finish...";
                return true;
            }
            catch
            {
                Download_Failed = true;
                return false;
            }
            finally
            {
                data = null;
                this.FUprogressBar.Value = 0;
                Serial.Close();
                this.AllEnabled(true);
                Application.DoEvents();
                if (Download_Failed)
                {
                    bError = true;
                    MessageBox.Show("Please check file or connection.");
                }
            }            
        }

        /// <summary>
        /// Reflashes from Bin after a handshake. At the user baud rate, 1C 3E 03 must get 0xAA; at
        /// 115200 the device must then send 0xBB. After the 12-byte command and 00 09 06, two reply
        /// bytes are read and discarded, and 01 0A 07 must get 0xAA. Every failure returns false
        /// without a message.
        /// </summary>
        bool UpdateLD960_V2(byte[] Bin)
        {
            CSerial Serial = new CSerial();
            byte[] bDptr = new byte[] { 0x1C, 0x3E, 0x03 };
            // if in LBP mode -> esc ? BBAN
            byte[] bDptr_ESC_QUE_BBAN = new byte[] { 0x1B, 0xEA, 0x4C, 0x41, 0x42, 0x41, 0x55, 0x4C, 0x41, 0x42, 0x41, 0x55 };
            byte[] byPtr_Flash = new byte[] { 0x00, 0x09, 0x06 };
            byte[] byPtr_Finish = new byte[] { 0x01, 0x0A, 0x07 };

            try
            {
                string strComdev = this.COMselect_CB.Text.Substring(0, this.COMselect_CB.Text.IndexOf(' '));
                label10.Text = "Initial procedure " + sStatus;
                if (Serial.Open(strComdev, DeviceToolkit.ToInt(this.Baudselect_CB.Text)) == false)
                    return false;
                Serial.ClearComPortBuff();
                if (Serial.Check_return(bDptr, 0xAA, 1) == false)
                    return false;
                Serial.Close();
                if (Serial.Open(strComdev, 115200) == false)
                    return false;
                if (Serial.ReadByte(1, 2000)[0] != 0xBB)
                    return false;
                Serial.SendData(bDptr_ESC_QUE_BBAN, false);
                Serial.SendData(byPtr_Flash, false);
                Serial.CheckComPortBuffSize(2, 2000);
                Serial.ReadByte(2, 800);
                label10.Text = "Verify procedure " + sStatus;
                if (Serial.Check_return(byPtr_Finish, 0xAA, 1) == false)
                    return false;
                // The words run from offset 65532 down to 7172, which is 14591 words. Starting at
                // 1, the bar ends at 14592 of 0x3901, which shows 99%.
                FUprogressBar.Maximum = 0x3901;
                FUprogressBar.Value = 1;
                byte[] Data = new byte[4];
                byte[] ReadData = new byte[1];
                // The net byte order sent is Bin[65535] down to Bin[7172], one byte at a time in
                // descending order, so Bin must be at least 65536 bytes. Each 4-byte word must be
                // answered with 0xAA within 800 ms.
                for (int i = 65532; i >= 7172; i -= 4)
                {
                    Data[0] = Bin[i + 3];
                    Data[1] = Bin[i + 2];
                    Data[2] = Bin[i + 1];
                    Data[3] = Bin[i + 0];
                    Serial.SendData(Data, false);
                    Serial.Read(ref ReadData, 1, 800);
                    if (ReadData[0] != 0xAA)
                        return false;
                    FUprogressBar.Value++;
                    label10.Text = "Flash procedure "
                        + (FUprogressBar.Value * 100 / FUprogressBar.Maximum).ToString() + "% " + sStatus;
                    Application.DoEvents();
                }
                // The last eight bytes, Bin[7171] down to Bin[7164], continue the same descending
                // order. No reply is awaited for them.
                byte[] TailData = new byte[8];
                for (int i = 0; i < 8; i++)
                    TailData[i] = Bin[7171 - i];
                Serial.SendData(TailData, false);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                Serial.Close();
            }
        }

        /// <summary>
        /// Runs UpdateLD960_V2 with an embedded image and ignores its result. It then waits 7.5 s
        /// and sends the loader command. It retries the handshake and the bootloader upload up to
        /// 100 times, and finally returns whether 05 55 AA was answered with 0xAA.
        /// </summary>
        bool JumpToLD960_V3()
        {
            // sStatus only supplies the file name shown in label10 during each phase.
            sStatus = "exe_v288.hex";
            UpdateLD960_V2(VFD_Setup.Properties.Resources.HP_v288);
            sStatus = "LD960BootLoader_v4.6_BOTH_YES_FIRST_ID_IN_BIN.HEX";
            label10.Text = "Initial procedure " + sStatus;
            FUprogressBar.Value = 0;
            Application.DoEvents();
            // Time to boot
            Thread.Sleep(7500);

            CSerial Serial = new CSerial();
            byte[] bDptr_LBP_2_LOADER = new byte[] { 0x1B, 0xEF, 0x4C, 0x41, 0x42, 0x41, 0x55, 0x4C, 0x41, 0x42, 0x41, 0x55 };
            byte[] bDptr_LBP_Initial = new byte[] { 0x00, 0x09, 0x06 };
            byte[] bDptr_Verify = new byte[] { 0x01, 0x0A, 0x07 };
            byte[] byPtr_Update = new byte[] { 0x05, 0x55, 0xAA };
            //Verify Phase 1    
            try
            {
                string strComdev = this.COMselect_CB.Text.Substring(0, this.COMselect_CB.Text.IndexOf(' '));
                if (Serial.Open(strComdev, DeviceToolkit.ToInt(this.Baudselect_CB.Text)) == false)
                    return false;
                Serial.ClearComPortBuff();
                Serial.SendData(bDptr_LBP_2_LOADER, false);
                label10.Text = "Verify procedure " + sStatus;
                Application.DoEvents();
                Thread.Sleep(500);
                int iCount = 0;
                // A failed handshake step, or any upload word not answered with 0xAA, starts the
                // whole sequence over. iCount only reaches 100 when no attempt succeeds.
                for (iCount = 0; iCount < 100; iCount++)
                {
                    if (Serial.Check_return(bDptr_LBP_Initial, 0xAA, 1) == false)
                        continue;
                    if (Serial.ReadByte(1, 10000)[0] != 0xAA)
                        continue;
                    if (Serial.Check_return(bDptr_Verify, 0xAA, 1) == false)
                        continue;

                    byte[] Bin = VFD_Setup.Properties.Resources.LD960_BootLoader_103;
                    byte[] Data = new byte[4];
                    byte[] ReadData = new byte[1];
                    bool Download_Failed = false;
                    // One progress step per 4-byte word. For example, a 4096-byte image gives a
                    // maximum of 1024.
                    FUprogressBar.Maximum = Bin.Length / 4;
                    FUprogressBar.Minimum = 0;
                    FUprogressBar.Value = 0;
                    // Words are sent in file order, unlike UpdateLD960_V2. A length that is not a
                    // multiple of 4 would index past the end, and the catch returns false.
                    for (int i = 0; i < Bin.Length; i += 4)
                    {
                        Data[0] = Bin[i];
                        Data[1] = Bin[i + 1];
                        Data[2] = Bin[i + 2];
                        Data[3] = Bin[i + 3];
                        Serial.SendData(Data, false);
                        Serial.Read(ref ReadData, 1, 800);
                        // A bad reply does not stop the upload. The remaining words are still
                        // sent, and the flag only decides whether another attempt follows.
                        if (ReadData[0] != 0xAA)
                            Download_Failed = true;
                        FUprogressBar.Value++;
                        label10.Text = "Flash procedure "
                            + (FUprogressBar.Value * 100 / FUprogressBar.Maximum).ToString() + "% " + sStatus;
                        Application.DoEvents();
                    }
                    if (Download_Failed == false)
                        break;
                }
                if (iCount >= 100)
                {
                    MessageBox.Show("The device can not be updated.");
                    return false;
                }
                return Serial.Check_return(byPtr_Update, 0xAA, 1);
            }
            catch
            {
                return false;
            }
            finally
            {
                Serial.Close();
            }
        }
    }
}
