/*
 * Manages the media tab. Files the user picks go through picture or video settings dialogs, are
 * saved beside the executable, listed in mediaList, mirrored into a data table and later sent to a
 * device over a serial port. Each row holds position, file name, duration, size in bytes and a
 * status, and the position doubles as the template number in the playlist text.
 * TD820DownloadTotalSize tracks the listed bytes against a 0x08000000 limit, and each completed
 * add, delete or clear updates it together with the size label and the add and download buttons.
 * The click handlers that reach the device each open a new CSerial on the selected port and baud,
 * while the download itself is handed to mediaDownload_bgWorker as a flat parameter list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace VFD_Setup
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Lets the user pick one media file and passes it through a picture or video settings
        /// dialog. On OK it appends a row with position, file name, duration, size and the 未下载
        /// status, then mirrors that row into the data table. The video extensions are offered only
        /// when ffmpeg.exe sits beside the executable, so without it only pictures and GIF can be
        /// chosen.
        /// </summary>
        private void mediaAdd_click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = Application.StartupPath;
            if (System.IO.File.Exists(Application.StartupPath + "\\ffmpeg.exe"))
            {
                dialog.Filter = "Media files (*.mp4;*.mkv;*.avi;*.bmp;*.jpg;*.gif)|*.mp4;*.mkv;*.avi;*.bmp;*.jpg;*.gif";
            }
            else
            {
                dialog.Filter = "Media files (*.bmp;*.jpg;*.gif)|*.bmp;*.jpg;*.gif";
            }

            dialog.Title = "媒体文件";
            dialog.ShowDialog();
            // Any chosen path containing lowercase "temp" is refused before anything is written. A
            // cancelled dialog leaves FileName empty, which the length check below then skips.
            if (dialog.FileName.Contains("temp"))
            {
                MessageBox.Show("路径不支持有temp字符");
            }
            else
            {
                if (dialog.FileName.Length > 0)
                {
                    // This BeginUpdate is paired with the EndUpdate at the end of the block, which
                    // runs whether or not the settings dialog returns OK.
                    mediaList.BeginUpdate();
                    string s_filename = System.IO.Path.GetFileNameWithoutExtension(dialog.FileName);
                    // The test is a case-insensitive substring match on the file name, so only BMP
                    // and JPG take the picture path. GIF and the video types all go to the video
                    // dialog.
                    if (dialog.SafeFileName.ToUpper().Contains(".BMP") || dialog.SafeFileName.ToUpper().Contains(".JPG"))
                    {
                        // The temp folder is resolved against the working directory, not against
                        // Application.StartupPath where the outputs are written.
                        if (!System.IO.Directory.Exists("temp")) System.IO.Directory.CreateDirectory("temp");

                        string outputpath = "";
                        // Places the settings dialog 10 pixels right of and 50 pixels below this
                        // form's top-left corner. The Manual start position set below is what
                        // makes the dialog use this point.
                        Point startPoint = new System.Drawing.Point(this.Location.X + 10, this.Location.Y + 50);
                        // When the name is already taken, the numbered names name_1 to name_98
                        // are tried beside it, where the list, delete and download look for the
                        // file. If all are taken, outputpath stays empty.
                        if (System.IO.File.Exists(Application.StartupPath + "\\" + s_filename + ".bmp"))
                        {
                            for (int i = 1; i < 99; i++)
                            {
                                if (!System.IO.File.Exists(Application.StartupPath + "\\" + s_filename + "_" + i.ToString() + ".bmp"))
                                {
                                    outputpath = Application.StartupPath + "\\" + s_filename + "_" + i.ToString() + ".bmp";
                                    break;
                                }
                            }
                        }
                        else
                        {
                            outputpath = Application.StartupPath + "\\" + s_filename + ".bmp";
                        }
                        PictureConfigForm form2 = new PictureConfigForm(dialog.FileName, s_filename, startPoint);
                        form2.StartPosition = FormStartPosition.Manual;
                        form2.ShowInTaskbar = false;
                        DialogResult res = form2.ShowDialog();
                        if (res == DialogResult.OK)
                        {
                            Bitmap img = form2.returnPicture;
                            // The edited bitmap is written to outputpath, so the file beside the
                            // executable is what the row, the size total and later deletion all
                            // refer to.
                            BitmapExtensions.SaveJPG100(img, outputpath);

                            System.IO.FileInfo FI = new System.IO.FileInfo(outputpath);
                            ListViewItem item = new ListViewItem((mediaList.Items.Count + 1).ToString());
                            item.SubItems.Add(FI.Name);
                            // Pictures start with a duration of 3, the same value duration_result
                            // falls back to.
                            item.SubItems.Add("3");
                            item.SubItems.Add(FI.Length.ToString());
                            item.SubItems.Add("未下载");
                            // The running total counts bytes. For example, files of 1,000,000 and
                            // 500,000 bytes bring it to 1,500,000, and the label shows the total
                            // divided by 1048576 with MB appended.
                            TD820DownloadTotalSize += FI.Length;
                            LB_tlsize.Text = ((TD820DownloadTotalSize / 1048576)).ToString() + "MB";
                            // Once the total reaches 0x08000000 bytes (134,217,728, which is 128 ×
                            // 1048576), adding and downloading are disabled and the label turns
                            // red. Of the methods here, only mediaDel_click and mediaClear_click
                            // turn them back on.
                            if (!(TD820DownloadTotalSize < 0x08000000))
                            {
                                Bt_mediaAddbtn.Enabled = false;
                                Bt_mediaDwnBtn.Enabled = false;
                                LB_tlsize.ForeColor = Color.Red;
                            }
                            mediaList.BeginUpdate();
                            mediaList.Items.Add(item);
                            mediaList.EndUpdate();
                            // dataTableaddRow receives only the first four subitems, so the status
                            // column lives in the list alone.
                            dataTableaddRow(item.SubItems[0].Text, item.SubItems[1].Text, item.SubItems[2].Text, item.SubItems[3].Text);
                            // The bitmap is disposed only after it has been saved and its row
                            // added.
                            form2.returnPicture.Dispose();
                        }
                    }
                    else
                    {
                        if (!System.IO.Directory.Exists("temp")) System.IO.Directory.CreateDirectory("temp");
                        string outputpath = "";
                        Point startPoint = new System.Drawing.Point(this.Location.X + 10, this.Location.Y + 50);
                        // Video output is always named .mp4 whatever the source type, and it uses
                        // the same _1 to _98 numbering as pictures.
                        if (System.IO.File.Exists(Application.StartupPath + "\\" + s_filename + ".mp4"))
                        {
                            for (int i = 1; i < 99; i++)
                            {
                                if (!System.IO.File.Exists(Application.StartupPath + "\\" + s_filename + "_" + i.ToString() + ".mp4"))
                                {
                                    outputpath = Application.StartupPath + "\\" + s_filename + "_" + i.ToString() + ".mp4";
                                    break;
                                }
                            }
                        }
                        else
                        {
                            outputpath = Application.StartupPath + "\\" + s_filename + ".mp4";
                        }
                        // Unlike the picture form, the video form is given outputpath and reports
                        // back the name, duration and size it produced. The row therefore uses
                        // these returned strings rather than a FileInfo.
                        VideoConfigForm form2 = new VideoConfigForm(dialog.FileName, s_filename, outputpath, startPoint);
                        form2.StartPosition = FormStartPosition.Manual;
                        form2.ShowInTaskbar = false;
                        DialogResult res = form2.ShowDialog();
                        if (res == DialogResult.OK)
                        {
                            ListViewItem item = new ListViewItem((mediaList.Items.Count + 1).ToString());
                            item.SubItems.Add(form2.returnOutputName);
                            item.SubItems.Add(form2.returnTotalDuration);
                            item.SubItems.Add(form2.returnOutputLength);
                            item.SubItems.Add("未下载");

                            mediaList.BeginUpdate();
                            mediaList.Items.Add(item);
                            mediaList.EndUpdate();
                            dataTableaddRow(item.SubItems[0].Text, item.SubItems[1].Text, item.SubItems[2].Text, item.SubItems[3].Text);
                            // The returned size is a string and is parsed here, before the same
                            // limit check as for pictures.
                            TD820DownloadTotalSize += Convert.ToInt32(form2.returnOutputLength);
                            LB_tlsize.Text = ((TD820DownloadTotalSize / 1048576)).ToString() + "MB";
                            if (!(TD820DownloadTotalSize < 0x08000000))
                            {
                                Bt_mediaAddbtn.Enabled = false;
                                Bt_mediaDwnBtn.Enabled = false;
                                LB_tlsize.ForeColor = Color.Red;
                            }

                            GC.Collect(0);
                        }
                    }
                    mediaList.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Removes the first selected row. The device first deletes the file under
        /// USERFILES\TEMPLATE over a freshly opened port. Then the local copy's size is subtracted,
        /// the local file is deleted and the remaining rows are renumbered from 1.
        /// </summary>
        private void mediaDel_click(object sender, EventArgs e)
        {
            if (mediaList.SelectedItems.Count == 0)
            {
                return;
            }
            string path = Application.StartupPath + "\\";
            // The FileInfo is made before the local file is deleted, so its length can still be
            // subtracted from the total.
            System.IO.FileInfo FI = new System.IO.FileInfo(path + mediaList.SelectedItems[0].SubItems[1].Text);//定义一个FileInfo对象，是指与filePath所指向的文件相关联，以用来后面的操作     

            // The port name is the combo box text before its first space.
            string serialPort_combit = COMselect_CB.Text.Substring(0, COMselect_CB.Text.IndexOf(' '));
            int serialPort_combaud = DeviceToolkit.ToInt(Baudselect_CB.Text);
            string deleteFile = "USERFILES\\TEMPLATE\\" + mediaList.SelectedItems[0].SubItems[1].Text;
            CSerial serial = new CSerial();
            if (!serial.Open(serialPort_combit, serialPort_combaud))
            {
                MessageBox.Show("未识别到设备或设备被占用!");
                // If the port cannot be opened nothing changes: the row, the local file and the
                // total all stay as they were.
                return;
            }
            mediaDeleteFile(serial, deleteFile);
            serial.Close();
            if (FI.Exists) TD820DownloadTotalSize -= FI.Length;
            LB_tlsize.Text = ((TD820DownloadTotalSize / 1048576)).ToString() + "MB";
            // Unlike the add path, this check can also re-enable the buttons, since a delete may
            // bring the total back under the limit.
            if (!(TD820DownloadTotalSize < 0x08000000))
            {
                Bt_mediaAddbtn.Enabled = false;
                Bt_mediaDwnBtn.Enabled = false;
                LB_tlsize.ForeColor = Color.Red;
            }
            else
            {
                Bt_mediaAddbtn.Enabled = true;
                Bt_mediaDwnBtn.Enabled = true;
                LB_tlsize.ForeColor = Color.Black;
            }
            if (FI.Exists) File.Delete(FI.FullName);

            mediaList.BeginUpdate();
            // Positions are rewritten so they stay 1 to n, which the playlist uses as template
            // numbers. For example, deleting row 2 of 3 turns the old row 3 into row 2.
            mediaList.Items.RemoveAt(mediaList.SelectedItems[0].Index);
            for (int i = 0; i < mediaList.Items.Count; i++)
            {
                mediaList.Items[i].SubItems[0].Text = (i + 1).ToString();
            }
            mediaList.EndUpdate();
            // The data table is refreshed from the list only after the renumbering.
            dataTableRefresh(mediaList);
        }

        /// <summary>
        /// Clears the media list. One command naming the USERFILES\TEMPLATE folder is sent and a
        /// single reply byte is read within 800 ms. Then every listed file beside the executable is
        /// deleted, and the list, the total and the data table are reset.
        /// </summary>
        private void mediaClear_click(object sender, EventArgs e)
        {
            string serialPort_combit = COMselect_CB.Text.Substring(0, COMselect_CB.Text.IndexOf(' '));
            int serialPort_combaud = DeviceToolkit.ToInt(Baudselect_CB.Text);
            CSerial serial = new CSerial();
            if (!serial.Open(serialPort_combit, serialPort_combaud))
            {
                MessageBox.Show("未识别到设备或设备被占用!");
                return;
            }
            serial.ClearComPortBuff();
            serial.SendData(DeviceToolkit.ToByteArray("USERFILES\\TEMPLATE\r"), false);
            // The reply is read but not checked, so the local clear goes ahead whatever the device
            // answered.
            byte[] step1 = serial.ReadByte(1, 800, 0);
            serial.Close();

            string path = Application.StartupPath + "\\";
            foreach (ListViewItem i in mediaList.Items)
            {
                System.IO.FileInfo FI = new System.IO.FileInfo(path + i.SubItems[1].Text);
                if (FI.Exists) File.Delete(FI.FullName);
            }

            // The total is reset with the list, so a failed open keeps both.
            LB_tlsize.Text = "0MB";
            LB_tlsize.ForeColor = Color.Black;
            TD820DownloadTotalSize = 0;
            Bt_mediaAddbtn.Enabled = true;
            Bt_mediaDwnBtn.Enabled = true;
            mediaList.Items.Clear();

            dataTableClear();

        }

        /// <summary>
        /// Only picture rows can have their duration edited. For a video the box shows the duration
        /// but stays disabled, and with no selection it is simply disabled.
        /// </summary>
        private void mediaList_itemSelect(object sender, EventArgs e)
        {
            if (mediaList.SelectedItems.Count == 0)
            {
                TX_duration.Enabled = false;
            }
            else if (mediaList.SelectedItems[0].SubItems[1].Text.ToUpper().Contains(".BMP"))
            {
                TX_duration.Text = mediaList.SelectedItems[0].SubItems[2].Text;
                TX_duration.Enabled = true;
            }
            else
            {
                TX_duration.Text = mediaList.SelectedItems[0].SubItems[2].Text;
                TX_duration.Enabled = false;
            }
        }


        /// <summary>
        /// Runs on each key pressed in the duration box. Enter writes the box text into the
        /// selected picture row and into the matching data table row. Other keys are dropped unless
        /// they are digits or control keys, so Enter and Backspace get through.
        /// </summary>
        private void duration_filter(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)13)
            {
                if (mediaList.SelectedItems.Count == 0) return;
                if (TX_duration.Text.Length > 0)
                {
                    if (mediaList.SelectedItems[0].SubItems[1].Text.ToUpper().Contains(".BMP"))
                    {
                        mediaList.BeginUpdate();
                        mediaList.SelectedItems[0].SubItems[2].Text = TX_duration.Text;
                        // The data table row is located by the list index and is given the
                        // position and the new duration.
                        dataTableChangeValue(mediaList.SelectedItems[0].Index, mediaList.SelectedItems[0].SubItems[0].Text, mediaList.SelectedItems[0].SubItems[2].Text);
                        mediaList.EndUpdate();
                    }
                }
            }
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void duration_result(object sender, KeyEventArgs e)
        {
            // The sender is cast to TextBox, so this handler only works on text boxes.
            TextBox tx = (TextBox)sender;
            // Empty, zero or too long input falls back to 3 seconds.
            if ((tx.TextLength == 0) || !int.TryParse(tx.Text, out int seconds) || seconds == 0)
            {
                tx.Text = "3";
            }
        }

        /// <summary>
        /// Starts a download. It reads the device file list, decides which listed files to send and
        /// hands a parameter list to mediaDownload_bgWorker. AllEnabled(false) is undone in this
        /// method only on the paths that do not start the worker.
        /// </summary>
        private void mediaDwnBtn_Click(object sender, EventArgs e)
        {
            if (!System.IO.Directory.Exists("temp"))
            {
                MessageBox.Show("temp 文件夹丢失, 请重新打开该程序");
            }
            else
            {
                if (mediaList.Items.Count == 0)
                {
                    MessageBox.Show("Error.\r\n请先添加要下载的媒体文件");
                }
                else
                {
                    AllEnabled(false);
                    string serialPort_combit = COMselect_CB.Text.Substring(0, COMselect_CB.Text.IndexOf(' '));
                    int serialPort_combaud = DeviceToolkit.ToInt(Baudselect_CB.Text);

                    List<object> para = new List<object>();
                    para.Add(serialPort_combit);
                    para.Add(serialPort_combaud);

                    CSerial serial = new CSerial();

                    if (!serial.Open(serialPort_combit, serialPort_combaud))
                    {
                        MessageBox.Show("未识别到设备或设备被占用!");
                        AllEnabled(true);
                        return;
                    }

                    if (serial.IsOpen)
                    {
                        // getMediaList runs on the open port before it is closed. The filename
                        // column of devicedt is then read as the set of names on the device.
                        getMediaList(serial);
                        serial.Close();
                    }

                    int timeindex = 0;
                    // deleteList begins with every name from devicedt. A file the user declines to
                    // resend is removed from it.
                    List<string> deleteList = new List<string>();
                    for (int i = 0; i < devicedt.Rows.Count; i++)
                    {
                        deleteList.Add(devicedt.Rows[i]["filename"].ToString());
                    }


                    //执行列表文件下载
                    for (int i = 0; i < mediaList.Items.Count; i++)
                    {
                        // Rows still marked 未下载 are queued without asking, while any other status
                        // asks whether to send the file again.
                        if (mediaList.Items[i].SubItems[4].Text == "未下载")
                        {
                            para.Add(mediaList.Items[i].SubItems[1].Text);
                            timeindex++;
                        }
                        else//相同名称的媒体则进行询问
                        {
                            DialogResult dr = MessageBox.Show(mediaList.Items[i].SubItems[1].Text + "与原有媒体重复，是否继续下载", "提示", MessageBoxButtons.YesNo);
                            if (dr == DialogResult.Yes)//询问到如果选择的是是
                            {
                                para.Add(mediaList.Items[i].SubItems[1].Text);
                                timeindex++;
                            }
                            else//如果选择的是否
                            {
                                deleteList.Remove(mediaList.Items[i].SubItems[1].Text);
                            }
                        }
                    }
                    // The count is inserted at index 2 once the names are known. This gives para
                    // the layout port, baud, send count, send names, delete count, delete names.
                    // For example, list a (未下载) and d (declined) with device files c and d give
                    // [port, baud, 1, a, 1, c].
                    para.Insert(2, timeindex);
                    para.Add(deleteList.Count);
                    foreach (var m in deleteList)
                    {
                        para.Add(m);
                    }
                    // With nothing to send, the worker still runs when any list position names a
                    // different file than the devicedt row at the same index, so a reorder alone
                    // is downloaded. Positions past the end of devicedt are not compared.
                    if (timeindex > 0)
                        mediaDownload_bgWorker.RunWorkerAsync(para);
                    else
                    {
                        int count = 0; ;
                        for (int i = 0; i < mediaList.Items.Count; i++)
                        {
                            if (i < devicedt.Rows.Count)
                            {
                                Console.WriteLine(mediaList.Items[i].SubItems[1].Text + @"    " + devicedt.Rows[i]["filename"].ToString());
                                if (mediaList.Items[i].SubItems[1].Text != devicedt.Rows[i]["filename"].ToString())
                                {
                                    count++;
                                }
                            }
                        }
                        if (count > 0)
                        {
                            mediaDownload_bgWorker.RunWorkerAsync(para);
                        }
                        else
                        {
                            MessageBox.Show("无新增媒体，确定媒体都在且名字正确！");
                            AllEnabled(true);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Sends the playlist text to USERFILES\TEMPLATE\PLIST.LST over a port that is already
        /// open. A header goes first, and the device must answer 0x00 within 200 ms. The text then
        /// follows in 8192-byte chunks, each acknowledged with 0xAA within 2000 ms, and a final
        /// 0x00 must arrive within 6000 ms. Failure paths send USERFILES\ME, read one byte and
        /// close the port, while success leaves the port open for the caller.
        /// </summary>
        private void mediaPlayListDownload(CSerial serial)
        {
            byte[] command = { 0x1D, 0x49, 0xB0, 0x02 };
            string filepath = "USERFILES\\TEMPLATE\\PLIST.LST";
            byte[] filepathBytes = Encoding.GetEncoding(65001).GetBytes(filepath);
            // The path is framed as one length byte, the UTF-8 bytes and a trailing zero left by
            // the array's default value. Here the 28 path bytes make a 30-byte frame whose first
            // byte is 29.
            byte[] files = new byte[filepathBytes.Length + 2];
            Array.Copy(filepathBytes, 0, files, 1, filepathBytes.Length);
            files[0] = (byte)(filepathBytes.Length + 1);
            try
            {
                int txbytes = 8192;
                int delaytime = 6000;
                StringBuilder strB = new StringBuilder();

                //新增添加列表标题
                strB.AppendLine(Properties.Settings.Default.playListTitle.ToString());
                // Each line after the title has the form
                // position.TEMPLATE,"name",duration,100,size. For example, row 1 logo.bmp with 3 s
                // and 230454 bytes gives 1.TEMPLATE,"logo.bmp",3,100,230454.
                for (int i = 0; i < mediaList.Items.Count; i++)
                {
                    string fileInfo = mediaList.Items[i].SubItems[0].Text + ".TEMPLATE,\"" + mediaList.Items[i].SubItems[1].Text + "\"," + mediaList.Items[i].SubItems[2].Text + ",100,"
                      + mediaList.Items[i].SubItems[3].Text;
                    strB.AppendLine(fileInfo);
                }
                byte[] bufBytes = System.Text.Encoding.UTF8.GetBytes(strB.ToString());

                // The text length is sent as four little-endian bytes plus a zero byte, so 300
                // bytes gives 2C 01 00 00 00.
                byte[] uiBytes = new byte[] {
                (byte)(bufBytes.Length & 0xFF),
                (byte)((bufBytes.Length >> 8) & 0xFF),
                (byte)((bufBytes.Length >> 16) & 0xFF),
                (byte)((bufBytes.Length >> 24) & 0xFF),
                0x00
            };
                // Chunk count, rounded up: 20000 bytes makes two full chunks plus one partial, 3
                // in all.
                int count = bufBytes.Length / txbytes + (bufBytes.Length % txbytes > 0 ? 1 : 0);
                int sum = 0;
                Crc32 crc = Crc32.Create();
                byte[] crcfile = crc.ComputeHash(bufBytes);
                // The header order is the command bytes, the path frame, the CRC of the whole text
                // and then the length bytes.
                byte[] sendComm = command.Concat(files).Concat(crcfile).Concat(uiBytes).ToArray();
                serial.SendData(sendComm, false);
                byte[] step1 = serial.ReadByte(1, 200, 0);
                // Any other first reply skips the transfer with no message and leaves the port
                // open.
                if (step1[0] == 0x00)
                {
                    byte[] writeFile = new byte[txbytes];
                    int len = bufBytes.Length;
                    int index = 0;
                    while (index < len)
                    {
                        sum++;
                        // The last chunk sends only the remaining bytes from the reused buffer,
                        // for example 3616 of 8192 for a 20000-byte text.
                        if ((len - index) < txbytes)
                        {
                            Array.Copy(bufBytes, index, writeFile, 0, len - index);
                            serial.ComPortWrite(writeFile, 0, len - index);
                            index += (len - index);
                        }
                        else
                        {
                            Array.Copy(bufBytes, index, writeFile, 0, writeFile.Length);
                            serial.ComPortWrite(writeFile, 0, writeFile.Length);
                            index += txbytes;
                        }
                        // Each chunk must be acknowledged before the next one is written.
                        step1 = serial.ReadByte(1, 2000, 0);
                        if (step1[0] != 0xAA)
                        {
                            if (serial.IsOpen)
                            {
                                serial.SendData(DeviceToolkit.ToByteArray("USERFILES\\ME\r"), false);
                                step1 = serial.ReadByte(1, 200, 0);
                                serial.Close();
                            }
                            MessageBox.Show("列表传输出错");
                            return;
                        }
                    }

                    if (serial.IsOpen)
                    {
                        if (index == len)
                        {
                            // After the last chunk the device gets up to 6000 ms to confirm the
                            // whole file with 0x00.
                            step1 = serial.ReadByte(1, delaytime, 0);
                            if (step1[0] != 0x00)
                            {
                                serial.SendData(DeviceToolkit.ToByteArray("USERFILES\\ME\r"), false);
                                step1 = serial.ReadByte(1, 200, 0);
                                serial.Close();
                                MessageBox.Show("添加列表失败,移除后再添加");
                            }
                        }
                        else
                        {
                            serial.SendData(DeviceToolkit.ToByteArray("USERFILES\\ME\r"), false);
                            step1 = serial.ReadByte(1, 200, 0);
                            serial.Close();
                        }
                    }
                }
            }
            catch (Exception es)
            {
                if (serial.IsOpen)
                {
                    serial.SendData(DeviceToolkit.ToByteArray("USERFILES\\ME\r"), false);
                    byte[] flush = serial.ReadByte(1, 200, 0);
                    serial.Close();
                }
                MessageBox.Show(es.Message);
            }
        }

        /// <summary>
        /// Asks the device to delete one file. It clears the input buffer, sends FILE_OPERA and
        /// then the path framed like the playlist path: a length byte, the UTF-8 bytes and a
        /// trailing zero. One reply byte is read within 800 ms and not inspected. Opening and
        /// closing the port are left to the caller.
        /// </summary>
        private void mediaDeleteFile(CSerial serial, string filePath)
        {
            string deletePath = filePath;
            byte[] filepathBytes = Encoding.GetEncoding(65001).GetBytes(deletePath);
            byte[] files = new byte[filepathBytes.Length + 2];
            Array.Copy(filepathBytes, 0, files, 1, filepathBytes.Length);
            files[0] = (byte)(filepathBytes.Length + 1);
            serial.ClearComPortBuff();
            serial.SendData(DeviceToolkit.ToByteArray("FILE_OPERA\r"), false);
            serial.SendData(files, false);
            byte[] step1 = serial.ReadByte(1, 800, 0);
        }

    }
}
