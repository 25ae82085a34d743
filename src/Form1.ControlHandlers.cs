/*
 * Handles the setup form's controls. A font download sends a code-page table and four CJK font
 * tables to a device over a serial port in 256-byte blocks, with a one-byte reply after each
 * block. Two colour pickers share one set of custom colours, which they save to settings. Other
 * handlers switch the port box between serial and Ethernet entry, count a hidden click sequence
 * that sets RDmode, and keep a media playlist in mediaList that can be reordered by dragging.
 * Every playlist change ends in writeList, which rewrites both the playList setting and the hidden
 * playlist file from the rows.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.Text;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Management;
using System.Linq;

namespace VFD_Setup
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Sends up to five tables in order, slot 0 to slot 4. For each table it opens the port,
        /// sends a header that depends on the model, waits for the handshake and then streams the
        /// blocks. A failed handshake sets bResult and returns. The finally block then restores the
        /// form and shows the reset message.
        /// </summary>
        private void button11_Click(object sender, EventArgs e)
        {
            // Only handshake or reply failures set this flag. A cancelled dialog leaves it false,
            // so no message is shown in that case.
            bool bResult = false;
            byte[] buf = null;
            CSerial serialPort = new CSerial();
            try
            {
                AllEnabled(false);
                // Slot 0 is the code-page table and slots 1–4 are BIG5, GB2312, KSC5601 and
                // SHIFT-JIS, matching the switch below. An empty slot means the built-in resource
                // for that table is sent.
                string[] Font_Path = new string[5] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
                bool bFontDirS = Directory.Exists(Application.StartupPath + "\\Font\\");
                // Because && binds tighter than ||, the dialog appears when auto is unchecked and
                // a Font folder exists, or whenever any .dat file sits beside the program.
                // Otherwise every slot stays empty and all built-in tables are used.
                if (CK_Auto_C_F.Checked == false && bFontDirS == true || Directory.GetFiles(Application.StartupPath, "*.dat").Length > 0)
                {
                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.InitialDirectory = Application.StartupPath + (bFontDirS == true ? "\\Font\\" : "");
                    ofd.Filter = "fonts (*.dat)|*.dat";
                    ofd.Title = "Selects a font library";
                    ofd.ShowDialog();

                    // Cancelling the dialog returns before anything is sent. The finally block
                    // still re-enables the form.
                    if (ofd.FileName.Length > 0)
                    {
                        Font_Path[0] = ofd.FileName;
                        // Path is the chosen file's folder. Each .dat file there is matched by
                        // name: "107" fills slot 1, "CW" slot 2, "EE" slot 3 and "KSC" slot 4. The
                        // tests run in that order, and a later file with the same marker replaces
                        // an earlier one.
                        var Path = ofd.FileName.Substring(0, ofd.FileName.LastIndexOf(ofd.SafeFileName));
                        string[] dirDic = Directory.GetFiles(Path, "*.dat");
                        for (int i = 0; i < dirDic.Length; i++)
                        {
                            if (dirDic[i].Contains("107"))
                                Font_Path[1] = dirDic[i];
                            else if (dirDic[i].Contains("CW"))
                                Font_Path[2] = dirDic[i];
                            else if (dirDic[i].Contains("EE"))
                                Font_Path[3] = dirDic[i];
                            else if (dirDic[i].Contains("KSC"))
                                Font_Path[4] = dirDic[i];
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                // EndIdx is the number of 256-byte blocks to send for the current table. Each CJK
                // table uses 192 blocks.
                int EndIdx = 192;
                double percent = 0;
                // The code-page table is 108 blocks when a file was chosen and 62 when built in.
                // With DownCW_CK checked only that table is sent; otherwise the four CJK tables
                // add 4×192 = 768 blocks. For example, the built-in tables give a maximum of 62 +
                // 768 = 830.
                int CodeSum = Font_Path[0].Length > 0 ? 108 : 62;
                FUprogressBar.Maximum = DownCW_CK.Checked == true ? CodeSum : (768 + CodeSum);
                FUprogressBar.Minimum = FUprogressBar.Value = 0;
                byte[] Header = new byte[3] { 0x1C, 0xBD, 0xF1 };
                byte[] ACK = new byte[1] { 0xAA };
                label10.Text = "Font Data Downloading , Please wait.";

                for (int pathidx = 0; pathidx < 5; pathidx++)
                {
                    // The port name is the text before the first space in the combo entry; an entry
                    // with no space, such as "Auto", is taken whole and fails to open.
                    string sPort = COMselect_CB.Text.Split((char)32)[0];
                    // A "6 byte" model uses headers starting 1D 49 and other models use 1C BC or
                    // 1C BD. For the CJK tables the last header byte (F1–F4) differs per table.
                    string sModel = Model_CB.SelectedItem.ToString();

                    Application.DoEvents();

                    if (sModel == "6 byte")
                    {
                        switch (pathidx)
                        {
                            // buf is set to a resource only when the slot is empty. Otherwise it
                            // is left null and filled from the file below.
                            case 0: EndIdx = CodeSum; Header = new byte[3] { 0x1D, 0x49, 0xE0 }; sStatus = "CODEPAGE-107"; buf = Font_Path[pathidx].Length > 0 ? null : Properties.Resources.Codepage_107; break; //CODEPAGE-107
                            case 1: EndIdx = 192; Header = new byte[4] { 0x1D, 0x49, 0xE1, 0xF1 }; sStatus = "BIG5"; buf = Font_Path[pathidx].Length > 0 ? null : Properties.Resources.CP950; break; //BIG5
                            case 2: EndIdx = 192; Header = new byte[4] { 0x1D, 0x49, 0xE1, 0xF2 }; sStatus = "GB2312"; buf = Font_Path[pathidx].Length > 0 ? null : Properties.Resources.CP936; break; //GB2312
                            case 3: EndIdx = 192; Header = new byte[4] { 0x1D, 0x49, 0xE1, 0xF3 }; sStatus = "KSC5601"; buf = Font_Path[pathidx].Length > 0 ? null : Properties.Resources.CP949; break; //KSC5601
                            case 4: EndIdx = 192; Header = new byte[4] { 0x1D, 0x49, 0xE1, 0xF4 }; sStatus = "SHIFT-JIS"; buf = Font_Path[pathidx].Length > 0 ? null : Properties.Resources.CP932; break; //SHIFT-JIS
                            default: break;
                        }
                    }
                    else
                    {
                        switch (pathidx)
                        {
                            case 0: EndIdx = CodeSum; Header = new byte[2] { 0x1C, 0xBC }; sStatus = "CODEPAGE-107"; buf = Font_Path[pathidx].Length > 0 ? null : Properties.Resources.Codepage_107; break; //CODEPAGE-107
                            case 1: EndIdx = 192; Header = new byte[3] { 0x1C, 0xBD, 0xF1 }; sStatus = "BIG5"; buf = Font_Path[pathidx].Length > 0 ? null : Properties.Resources.CP950; break; //BIG5
                            case 2: EndIdx = 192; Header = new byte[3] { 0x1C, 0xBD, 0xF2 }; sStatus = "GB2312"; buf = Font_Path[pathidx].Length > 0 ? null : Properties.Resources.CP936; break; //GB2312
                            case 3: EndIdx = 192; Header = new byte[3] { 0x1C, 0xBD, 0xF3 }; sStatus = "KSC5601"; buf = Font_Path[pathidx].Length > 0 ? null : Properties.Resources.CP949;  break; //KSC5601
                            case 4: EndIdx = 192; Header = new byte[3] { 0x1C, 0xBD, 0xF4 }; sStatus = "SHIFT-JIS"; buf = Font_Path[pathidx].Length > 0 ? null : Properties.Resources.CP932; break; //SHIFT-JIS
                            default: break;
                        }
                    }

                    if (Font_Path[pathidx].Length > 0)
                    {
                        // The whole file is read into buf with a single Read call.
                        FileStream fs = new FileStream(Font_Path[pathidx], FileMode.Open, FileAccess.Read);
                        buf = new byte[fs.Length];
                        fs.Read(buf, 0, (int)fs.Length);
                        fs.Close();
                    }

                    // The port first opens at the baud rate chosen in Baudselect_CB. How the
                    // handshake goes then depends on the model and firmware.
                    serialPort.Open(sPort, DeviceToolkit.ToInt(Baudselect_CB.Text));

                    // On a "6 byte" model the port is reopened at 115200 after 50 ms, so the
                    // header is sent at 115200.
                    if (sModel == "6 byte")
                    {
                        serialPort.Close();
                        System.Threading.Thread.Sleep(50);
                        serialPort.Open(sPort, 115200);
                        serialPort.SendData(Header, false);
                    }
                    else if (Firmware_type == 0)
                    {
                        // With firmware type 0 the header is sent at the chosen baud rate. The
                        // port is then reopened at 115200 after 500 ms, and Check_return must
                        // report the 0xAA acknowledgement.
                        serialPort.SendData(Header, false);
                        serialPort.Close();
                        System.Threading.Thread.Sleep(500);
                        serialPort.Open(sPort, 115200);

                        if (serialPort.Check_return(ACK, 0xAA, 1) == false)
                        {
                            bResult = true;
                            return;
                        }
                    }
                    else
                    {
                        // Other firmware must pass Check_return with bytes 1C BD 9F and 0x5F
                        // before the header is sent. The header then goes out after a 150 ms
                        // close-and-reopen using the parameterless Open.
                        if (serialPort.Check_return(DeviceToolkit.ToByteArray("1CBD9F"), 0x5F, 1) == false)
                        {
                            bResult = true;
                            return;
                        }
                        serialPort.Close();
                        System.Threading.Thread.Sleep(150);
                        serialPort.Open();
                        serialPort.SendData(Header, false);
                    }

                    // For a code-page table read from a file, EndIdx is recounted from the data.
                    // Blocks are checked in pairs: if the first block of a pair holds any nonzero
                    // byte, both blocks count, and the first all-zero block ends the count. For
                    // example, data in blocks 0 and 2 with block 4 all zero gives EndIdx 4.
                    if (pathidx == 0 && Font_Path[0].Length > 0)
                    {
                        EndIdx = 0;
                        for (int i = 0, blockCount = (buf.Length / 256); i < blockCount; i = i + 2)
                        {
                            int dataFound = 0;
                            for (int j = 0; j < 256; j++)
                            {
                                if (buf[(i * 256) + j] != 0)
                                {
                                    dataFound = 1;
                                    break;
                                }
                            }

                            if (dataFound == 1)
                            {
                                EndIdx = EndIdx + 2;
                            }
                            else if (dataFound == 0)
                            {
                                break;
                            }
                        }
                    }

                    // Once the header is sent, the device must answer 0xAA within the 5000 ms
                    // given to ReadByte. Only then is any block sent.
                    if (serialPort.ReadByte(1, 5000)[0] != 0xAA)
                    {
                        bResult = true;
                        return;
                    }

                    byte _readBuf = 0;
                    // Each 256-byte block waits up to 1000 ms for a one-byte reply: 0xAA sends the
                    // next block, 0xBB ends this font early without error, anything else ends the
                    // whole download with the reset message.
                    for (int j = 0; j < EndIdx; j++)
                    {
                        // Block j is bytes 256*j through 256*j+255 of buf.
                        serialPort.ComPortWrite(buf, 256 * j, 256);
                        _readBuf = serialPort.ReadByte(1, 1000)[0];

                        if (_readBuf == 0xBB)
                        {
                            break;
                        }
                        else if (_readBuf != 0xAA)
                        {
                            bResult = true;
                            return;
                        }

                        FUprogressBar.Value++;
                        // Value*100/Maximum is integer division before the result is stored in the
                        // double, so percent is a whole number. For example, 415 of 830 gives 50.
                        percent = ((FUprogressBar.Value * 100) / FUprogressBar.Maximum);
                        label10.Text = "Font Data Downloading , " + percent.ToString() + "%" + sStatus;
                        Application.DoEvents();
                    }

                    //Close Serial Port 
                    serialPort.Close();
                    // The port is closed after each table and reopened on the next pass, with a
                    // 200 ms pause in between.
                    System.Threading.Thread.Sleep(200);
                    buf = null;
                    GC.Collect();
                    Application.DoEvents();

                    // With DownCW_CK checked only the code-page table is sent, which matches the
                    // smaller progress maximum set above.
                    if(DownCW_CK.Checked == true)
                    {
                        break;
                    }
                }

            }
            finally
            {
                // Runs on every exit, including a cancelled dialog and an aborted handshake. It
                // closes the port, resets the progress bar, label and sStatus, and re-enables the
                // controls before any message is shown.
                buf = null;
                GC.Collect();
                serialPort.Close();
                FUprogressBar.Value = 0;
                label10.Text = "Update Font Data";
                sStatus = string.Empty;
                AllEnabled(true);
                Application.DoEvents();
                if (bResult)
                    MessageBox.Show("Please reset the power or factory reset and try again.");
            }
        }

        /// <summary>
        /// Opens the dialog with the swatch's current colour and the shared custom colours. On OK
        /// the swatch takes the new colour, and the dialog's custom colours are saved to ColorSet
        /// as comma-joined integers. customFTColorarry is shared with the background picker, so
        /// custom colours made here also appear there.
        /// </summary>
        private void OnFontColorClick(object sender, EventArgs e)
        {
            ColorDialog picker = new ColorDialog();
            picker.Color = FontColor_pbox.BackColor;
            picker.AllowFullOpen = true;
            picker.CustomColors = customFTColorarry;

            if (picker.ShowDialog() == DialogResult.OK)
            {
                // Update back color for our TB
                int iColor = picker.Color.ToArgb();
                Byte colorRed = (Byte)(iColor >> 16 & 0xFF);
                Byte colorGreen = (Byte)(iColor >> 8 & 0xFF);
                Byte colorBlue = (Byte)(iColor & 0xFF);
                FontColor_pbox.BackColor = picker.Color;
                customFTColorarry = picker.CustomColors;
                string sColor = string.Join(",", customFTColorarry.Select(x => x.ToString()).ToArray());
                Properties.Settings.Default.ColorSet = sColor;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Mirrors the font-colour picker for the background swatch. Both write the same ColorSet
        /// setting.
        /// </summary>
        private void OnBackgroundColorClick(object sender, EventArgs e)
        {
            ColorDialog picker = new ColorDialog();
            picker.Color = FontbgColor_pbox.BackColor;
            picker.AllowFullOpen = true;
            picker.CustomColors = customFTColorarry;

            if (picker.ShowDialog() == DialogResult.OK)
            {
                // Update back color for our TB
                int iColor = picker.Color.ToArgb();
                Byte colorRed = (Byte)(iColor >> 16 & 0xFF);
                Byte colorGreen = (Byte)(iColor >> 8 & 0xFF);
                Byte colorBlue = (Byte)(iColor & 0xFF);
                FontbgColor_pbox.BackColor = picker.Color;
                customFTColorarry = picker.CustomColors;
                string sColor = string.Join(",", customFTColorarry.Select(x => x.ToString()).ToArray());
                Properties.Settings.Default.ColorSet = sColor;
                Properties.Settings.Default.Save();
            }
        }

        private void Ethernet_CheckChanged(object sender, EventArgs e)
        {
            // The menu's check follows the check box.
            Ethernet_TSMI.Checked = !Ethernet_TSMI.Checked;

            // In Ethernet mode the serial list is emptied, so the box holds only the typed
            // address.
            if (Ethernet_TSMI.Checked == true)
            {
                COMselect_CB.Items.Clear();
                // The box takes the address typed as "TCP:<ip>:<port> <name>".
                COMselect_CB.DropDownStyle = ComboBoxStyle.DropDown;
            }
            else
            {
                COMselect_CB.DropDownStyle = ComboBoxStyle.DropDownList;
                COMselect_CB.Enabled = true;
                // The port list was cleared, so it is built again.
                sComPort = null;
                COMselect_CB_DropDown(null, null);
            }
        }

        private void Ethernet_TSMI_Click(object sender, EventArgs e)
        {
            // The menu item switches Ethernet mode through the check box, whose handler keeps
            // the menu's check in step.
            Ethernet_Check.Checked = !Ethernet_Check.Checked;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Stopwatch newStopwatch = new Stopwatch();
            newStopwatch.Reset();
            newStopwatch.Start();
            newStopwatch.Stop();
            string elapsedTime = newStopwatch.Elapsed.TotalMilliseconds.ToString();
        }

        private void CK_AddString_CheckedChanged(object sender, EventArgs e)
        {
            Codepage_String.Visible = CK_AddString.Checked;
        }

        /// <summary>
        /// Counts the first half of a hidden sequence. Exactly ten clicks here bring iRDmode1 to
        /// 10; an eleventh click pushes it past 10, and the next click then resets both counters.
        /// From the sixth click on, the count flashes in label7 for 40 ms.
        /// </summary>
        private void LB_Basic03_MouseClick(object sender, MouseEventArgs e)
        {
            if (iRDmode1 > 10 || iRDmode2 > 0)
                iRDmode1 = iRDmode2 = 0;
            else
            {
                iRDmode1++;

                if (iRDmode1 > 5)
                {
                    label7.Text = iRDmode1.ToString();
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(40);
                    label7.Text = string.Empty;
                    Application.DoEvents();
                }
            }
        }

        /// <summary>
        /// Counts the second half of the sequence. After ten clicks on LB_Basic03, ten clicks here
        /// raise iRDmode2 to 10 and one more sets RDmode. A click here while iRDmode1 is not
        /// exactly 10 resets both counters.
        /// </summary>
        private void LB_Basic04_MouseClick(object sender, MouseEventArgs e)
        {
            if (iRDmode1 == 10 && iRDmode2 == 10)
                RDmode = true;
            else if (iRDmode1 == 10)
                iRDmode2++;
            else
                iRDmode1 = iRDmode2 = 0;
        }

        private void columnTest(object sender, ColumnClickEventArgs e)
        {
            Console.WriteLine("here");
        }

        /// <summary>
        /// Keeps the value between 1 and the number shown in label8; for example, with label8 at
        /// 30, typing 45 becomes 30. Setting Text runs this handler again, and the clamped value
        /// then passes unchanged.
        /// </summary>
        private void TX_Gsec_TextChanged(object sender, EventArgs e)
        {
            int idx = DeviceToolkit.ToInt(TX_Gsec.Text);

            if (idx > DeviceToolkit.ToInt(label8.Text))
                TX_Gsec.Text = DeviceToolkit.ToInt(label8.Text).ToString();
            else if (!(idx > 0))
                TX_Gsec.Text = "1";
        }

        private void listView1_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Starts a move drag that carries the selected rows. DragEnter below allows the move
            // only when the data holds the ListView selected-items format.
            mediaList.DoDragDrop(mediaList.SelectedItems, DragDropEffects.Move);
        }

        private void listView1_DragEnter(object sender, DragEventArgs e)
        {
            for (int i = 0; i <= (e.Data.GetFormats().Length - 1); i++)
            {
                String[] _drag = e.Data.GetFormats();
                if (e.Data.GetFormats()[i].Equals("System.Windows.Forms.ListView+SelectedListViewItemCollection"))
                {
                    e.Effect = DragDropEffects.Move;//drop items where allowed 
                }
            }
        }

        /// <summary>
        /// Moves the selected rows to the drop point, renumbers every row and saves the playlist.
        /// </summary>
        private void listView1_DragDrop(object sender, DragEventArgs e)
        {

            if (mediaList.SelectedItems.Count == 0)
                return;

            Point cp = mediaList.PointToClient(new Point(e.X, e.Y));

            var dragToItem = mediaList.GetItemAt(cp.X, cp.Y);
            // Rows dropped on one of themselves stay where they are.
            if (dragToItem != null && dragToItem.Selected)
                return;

            // The rows are copied into a list first, because removing them from the control also
            // changes SelectedItems.
            var movedItems = new List<ListViewItem>();
            foreach (ListViewItem item in mediaList.SelectedItems)
            {
                movedItems.Add(item);
            }

            for (int i = 0; i < movedItems.Count; i++)
            { mediaList.Items.Remove(movedItems[i]); }

            // A drop on empty space adds the rows at the end.
            if (dragToItem == null)
            {
                for (int i = 0; i < movedItems.Count; i++)
                {
                    mediaList.Items.Add(movedItems[i]);
                }
            }
            else
            {
                // Each row is inserted at the target's current index. Each insert pushes the
                // target down, so the moved rows keep their order just ahead of it. For example,
                // with A–F, moving B and C onto E gives A D B C E F.
                for (int i = 0; i < movedItems.Count; i++)
                    mediaList.Items.Insert(dragToItem.Index, movedItems[i]);
            }
            movedItems.Clear();


            // The first column is rewritten as 1..n to match the new order before writeList saves
            // it.
            mediaList.BeginUpdate();
            for (int i = 0; i < mediaList.Items.Count; i++)
            {
                mediaList.Items[i].SubItems[0].Text = (i + 1).ToString();
            }
            mediaList.EndUpdate();

            dataTableRefresh(mediaList);
        }

        private void HideHorizontalScrollBar()
        {
            // Hides the horizontal scroll bar and shows the vertical one on mediaList.
            ShowScrollBar(mediaList.Handle.ToInt64(), SB_HORZ, 0);
            ShowScrollBar(mediaList.Handle.ToInt64(), SB_VERT, 1);
        }

        /// <summary>
        /// Loads the playlist into mediaList, sums the kept files' sizes into
        /// TD820DownloadTotalSize and locks adding and downloading at 128 MB. It also hooks
        /// TX_duration's LostFocus handler and disables that box.
        /// </summary>
        private void TP_TDGraphic_Init()
        {
            bool adjust = false;
            TX_duration.LostFocus += new EventHandler(TX_duration_LostFocus);
            TX_duration.Enabled = false;
            HideHorizontalScrollBar();
            TD820DownloadTotalSize = 0;
            var split1 = new[] { Environment.NewLine };
            var split2 = new[] { "->-" };
            // Saved entries are one per line and their fields are separated by "->-"; the playlist
            // file is read only when the setting holds no entries.
            string[] playlistEntries = Properties.Settings.Default.playList.Split(split1, StringSplitOptions.RemoveEmptyEntries);

            if (playlistEntries.Length == 0)
            {
                // The file is read only when the setting is empty. Its content is then copied into
                // the setting, so the next start reads from the setting instead.
                FileInfo fi = new FileInfo(playlistFile);

                if (fi.Exists)
                {
                    //retrieving attribute set to normal to read the file
                    fi.Attributes = FileAttributes.Normal;
                    TextReader reader = new StreamReader(playlistFile);
                    //hiding file in hidden mode
                    fi.Attributes = FileAttributes.Hidden;

                    string content = reader.ReadToEnd();
                    playlistEntries = content.Split(split1, StringSplitOptions.RemoveEmptyEntries);
                    reader.Close();

                    Properties.Settings.Default.playList = content;
                    Properties.Settings.Default.Save();
                }
            }

            mediaList.Items.Clear();

            for (int i = 0; i < playlistEntries.Length; i++)
            {
                var arrayitem = playlistEntries[i].Split(split2, StringSplitOptions.RemoveEmptyEntries);
                // An entry is kept only with exactly 4 fields (order, name, duration, size) whose
                // file exists beside the program, where the media tab keeps its files.
                if (arrayitem.Length == 4 && System.IO.File.Exists(pubProDir + arrayitem[1]))
                {
                    ListViewItem row = new ListViewItem(arrayitem[0]);
                    row.SubItems.Add(arrayitem[1]);
                    row.SubItems.Add(arrayitem[2]);
                    row.SubItems.Add(arrayitem[3]);
                    row.SubItems.Add("OK");

                    mediaList.BeginUpdate();
                    mediaList.Items.Add(row);
                    mediaList.EndUpdate();

                    // The size field must parse as an Int32. The total is kept in bytes.
                    TD820DownloadTotalSize += System.Convert.ToInt32(arrayitem[3]);
                }
                else
                {
                    // A dropped entry leaves a gap in the numbering, so adjust causes the rows to
                    // be renumbered below. The stored playlist is not rewritten here.
                    adjust = true;
                    MessageBox.Show("Beginning " + arrayitem[1] + " does not exist! \n\nArray Index will execution removeAt(" + i.ToString() + ")");
                }
            }

            // Integer division rounds down to whole megabytes; for example, 5,500,000 bytes shows
            // as 5 MB.
            LB_tlsize.Text = (TD820DownloadTotalSize / (1024 * 1024)).ToString() + " MB";

            // At 134,217,728 bytes or more, the add and download buttons are disabled and the size
            // turns red.
            if (TD820DownloadTotalSize >= (128 * 1024 * 1024))
            {
                Bt_mediaAddbtn.Enabled = false;
                Bt_mediaDwnBtn.Enabled = false;
                LB_tlsize.ForeColor = Color.Red;
            }

            if (adjust)
            {
                mediaList.BeginUpdate();
                for (int i = 0; i < mediaList.Items.Count; i++)
                {
                    mediaList.Items[i].SubItems[0].Text = (i + 1).ToString();
                }
                mediaList.EndUpdate();
            }
        }

        /// <summary>
        /// Applies the duration box to the first selected row only, then saves the playlist through
        /// dataTableChangeValue.
        /// </summary>
        private void TX_duration_LostFocus(object sender, EventArgs e)
        {
            if (mediaList.SelectedItems.Count == 0)
                return;

            if (TX_duration.Text.Length > 0)
            {
                // Only pictures (saved as .bmp) take a duration from the box; videos keep their
                // stored value.
                if (mediaList.SelectedItems[0].SubItems[1].Text.ToUpper().Contains(".BMP"))
                {
                    mediaList.BeginUpdate();
                    mediaList.SelectedItems[0].SubItems[2].Text = TX_duration.Text;
                    dataTableChangeValue(mediaList.SelectedItems[0].Index, mediaList.SelectedItems[0].SubItems[0].Text, mediaList.SelectedItems[0].SubItems[2].Text);
                    mediaList.EndUpdate();
                }
            }

            Console.WriteLine("here");
        }

        /// <summary>
        /// This method and the three after it save by rebuilding the whole stored playlist from
        /// mediaList through writeList. dataTableClear also clears devicedt first.
        /// </summary>
        private void dataTableaddRow(String index, String Name, String duration, String size)
        {
            writeList();
        }

        private void dataTableChangeValue(int posIndex, String index, String duration)
        {
            writeList();
        }

        private void dataTableRefresh(ListView newlist)
        {
            writeList();
        }
        private void dataTableClear()
        {
            devicedt.Clear();
            writeList();
        }

        /// <summary>
        /// Writes the first four columns of each row, leaving out the status column, to the
        /// playList setting and saves it. It then calls checkFileNeedDownload and rewrites the
        /// playlist file with the same text.
        /// </summary>
        private void writeList()
        {
            var split2 = "->-";
            StringBuilder longstring = new StringBuilder();
            for (int i = 0; i < mediaList.Items.Count; i++)
            {
                // Rows are written one per line with "->-" between fields.
                string stringWrite = mediaList.Items[i].SubItems[0].Text + split2 +
                                     mediaList.Items[i].SubItems[1].Text + split2 +
                                     mediaList.Items[i].SubItems[2].Text + split2 +
                                     mediaList.Items[i].SubItems[3].Text;
                longstring.AppendLine(stringWrite);
            }

            Properties.Settings.Default.playList = longstring.ToString();
            Properties.Settings.Default.Save();
            checkFileNeedDownload();

            //-----------------改寫playlist.txt---------------
            FileInfo fi = new FileInfo(playlistFile);
            //如果已存在資料夾中，由於設為隠藏檔無法被複蓋，因此需先改為一般檔，最後再hide起來
            if (fi.Exists)
            {
                //retrieving attribute set to normal to write the file
                fi.Attributes = FileAttributes.Normal;
                // The writer opens the file while it is Normal. The Hidden attribute is set back
                // while the writer already holds the file open, and the text is written after
                // that.
                TextWriter playlisttwrite = new StreamWriter(playlistFile);
                //hiding file in hidden mode
                fi.Attributes = FileAttributes.Hidden;
                playlisttwrite.Write(longstring.ToString());
                playlisttwrite.Close();
            }
            else
            {
                // The writer creates the file, and the file is then hidden.
                TextWriter playlisttwrite = new StreamWriter(playlistFile);
                fi.Refresh();   //fi was read before the file existed (Mono keeps that state)
                fi.Attributes = FileAttributes.Hidden;
                playlisttwrite.Write(longstring.ToString());
                playlisttwrite.Close();
            }
        }
    }
}
