/*
 * Uploads media files from the PC to a VFD device over a serial port on a BackgroundWorker, then
 * reads the device's property file back to rebuild the device file table and mark which local
 * files still need downloading. mediaDownloadProcess sends an IAP command, rescans the ports until
 * one reports a VFD, deletes files and uploads others in acknowledged 8192-byte pages, then hands
 * the open port to the UI thread through ReportProgress(100, serial). The progress handler uses
 * that port to send the playlist and call getMediaList, which fills devicedt and calls
 * checkFileNeedDownload, and then it clears lockbgwork. The worker spins on that flag, so it
 * restarts the device and closes the port only after the UI-thread work is done.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Management;
using System.Threading;
using FFmpeg.NET;
using System.Runtime.CompilerServices;
namespace VFD_Setup
{
   public partial class Form1 : Form
   {

        #region mediaDownload
        // Media Download Process
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void mediaDownloadProcess(object sender, DoWorkEventArgs e)
        {
            // Set before any port work. The worker later waits for the progress handler to clear
            // it, which keeps the UI-thread playlist refresh ahead of the device restart.
            lockbgwork = true;
            CSerial serial = new CSerial();
            byte[] rdata;
            // Argument layout is [0] port name, [1] baud rate, [2] count N of files to upload,
            // [3..N+2] their names, [N+3] count of files to delete, then the names to delete. For
            // N = 2 with one delete, [port, baud, 2, "a", "b", 1, "c"] puts the delete count at
            // index 5 and "c" at index 6.
            List<object> args = e.Argument as List<object>;
            string PN = (string)args[0];
            int Baund = (int)args[1];
            int pendMediaCount = (int)args[2];
            if (!serial.Open(PN, Baund))
            {
                MessageBox.Show(pubXMLTable.Tables[0].Rows[1][pubLan].ToString());
                return;
            }

            serial.ClearComPortBuff();
            // The IAP reply byte is read with a 200 ms timeout but not checked. The port is closed
            // because the device is searched for again below, and the port name found there may
            // differ.
            serial.SendData(DeviceToolkit.ToByteArray(CMD.IAP), false);
            rdata = serial.ReadByte(1, 200);
            serial.Close();
            string showPortName = "";
            DateTime beginTime = DateTime.Now;
            int count = 0;
            // Polls the port list every 500 ms for at most 10 rounds, about 5 seconds, until an
            // entry's description contains "VFD". The first such entry wins.
            do
            {
                System.Threading.Thread.Sleep(500);
                string[] portInfo = OPOSReg.GetPortInf();
                int protCount = portInfo.Length;
                // These shared arrays are rebuilt every round, and entries after the matching one
                // stay null.
                rePortName = reCOMport = rePortPV = rePortSN = null;
                reCOMport = new string[protCount];
                rePortPV = new string[protCount];
                rePortSN = new string[protCount];
                for (int i = 0; i < protCount; i++)
                {
                    // Each entry is read as a description up to '#', then 8 serial-number
                    // characters. The port name starts 10 characters after the description ('#',
                    // the 8 characters and one more) and runs to the first space. An entry lacking
                    // '#' or a space makes Substring throw.
                    rePortPV[i] = portInfo[i].Substring(0, portInfo[i].IndexOf('#'));
                    rePortSN[i] = portInfo[i].Substring(rePortPV[i].Length + 1, 8);
                    portInfo[i] = portInfo[i].Substring(rePortPV[i].Length + 10);
                    reCOMport[i] = portInfo[i].Substring(0, portInfo[i].IndexOf(' '));
                    if (rePortPV[i].Contains("VFD"))
                    {
                        showPortName = reCOMport[i];
                        break;
                    }
                }
                count++;
            } while (showPortName.Length == 0 && count < 10);
            if (showPortName.Length > 0)
            {
                if (!serial.Open(showPortName, Baund))
                {
                    AllEnabled(true);
                    MessageBox.Show(pubXMLTable.Tables[0].Rows[2][pubLan] + showPortName + pubXMLTable.Tables[0].Rows[3][pubLan]);
                    return;
                }
                serial.SendData(DeviceToolkit.ToByteArray(CMD.PlayList), false);
                rdata = serial.ReadByte(1, 800);
                // Any first reply byte other than 0xaa ends the job before any deletes or uploads.
                if (rdata[0] != 0xaa)
                { serial.Close(); MessageBox.Show(pubXMLTable.Tables[0].Rows[4][pubLan].ToString()); System.GC.Collect(); return; }

                // Device paths are the argument names with "A:\\" in front.
                int deleteCount = (int)args[pendMediaCount + 3];

                for (int i = 0; i < deleteCount; i++)
                {
                    string deleteFile = "A:\\" + (string)args[pendMediaCount + 3 + 1 + i];
                    mediaDeleteFile(serial, deleteFile);
                }


                // Upload header prefix. The full header is this prefix, the framed path, the CRC
                // bytes of the whole file and the 5-byte size.
                byte[] mediaDownload = { 0x1d, 0x49, 0xb0, 0x02 };
                for (int no = 0; no < pendMediaCount; no++)
                {
                    string pcFile = "A:\\" + (string)args[3 + no];
                    string mediaPath = pubProDir + (string)args[3 + no];
                    // The path is UTF-8 (code page 65001), framed as [length+1][bytes][0]. For
                    // "A:\\x.mp4" (8 bytes) the frame is 10 bytes, starting with 9 and ending with
                    // the zero left by allocation.
                    byte[] File_R = Encoding.GetEncoding(65001).GetBytes(pcFile);
                    byte[] File = new byte[File_R.Length + 2];
                    Array.Copy(File_R, 0, File, 1, File_R.Length);
                    File[0] = (byte)(File_R.Length + 1);

                    try
                    {
                        int pagesize = 8192;
                        int delaytime = 6000;
                        // The local source is read from pubProDir under the same name, and the
                        // whole file is held in memory.
                        FileStream fs = new FileStream(mediaPath, FileMode.Open);
                        byte[] data = new byte[fs.Length];
                        // Size in five little-endian bytes, low byte first. For example, 20000
                        // bytes (0x4E20) gives {0x20, 0x4E, 0, 0, 0}.
                        byte[] size = { (byte)((fs.Length & 0xff)), (byte)((fs.Length >> 8) & 0xff), (byte)((fs.Length >> 16) & 0xff), (byte)((fs.Length >> 24) & 0xff), (byte)((fs.Length >> 32) & 0xff) };
                        if (fs.CanRead)
                        {
                            fs.Read(data, 0, (int)fs.Length);
                            fs.Close();
                        }
                        // Page count rounded up. For example, 20000 bytes at 8192 per page gives 2
                        // full pages plus 1, so 3.
                        int count1 = (data.Length / pagesize) + ((data.Length % pagesize > 0) ? 1 : 0);
                        int progress = 0;
                        // A report of 0 with the file name as state makes the handler show that
                        // name.
                        mediaDownload_bgWorker.ReportProgress(0, (string)args[3 + no]);

                        Crc32 crc32 = Crc32.Create();
                        byte[] crc32data = crc32.ComputeHash(data);
                        byte[] senddatas = (((((mediaDownload).Concat(File)).Concat(crc32data)).Concat(size)).ToArray());
                        serial.SendData(senddatas, false);
                        rdata = serial.ReadByte(1, 200);
                        // A reply of 0 accepts the header. Any other byte aborts and stops all
                        // remaining files.
                        if (rdata[0] == 0)
                        {
                            byte[] datas = new byte[pagesize];
                            int size1 = data.Length;
                            int sum = 0;
                            while (sum < size1)
                            {
                                // The last partial page writes only the remaining bytes from the
                                // reused buffer, so leftovers from the previous page are not sent.
                                if (size1 - sum < pagesize)
                                {
                                    Array.Copy(data, sum, datas, 0, size1 - sum);
                                    serial.ComPortWrite(datas, 0, (size1 - sum));
                                    sum = sum + (size1 - sum);
                                }
                                else
                                {
                                    Array.Copy(data, sum, datas, 0, datas.Length);
                                    serial.ComPortWrite(datas, 0, datas.Length);
                                    sum = sum + (pagesize);
                                }
                                // Each page must be acknowledged with 0xaa within 2000 ms.
                                // Otherwise the device gets an abort, the port is closed and the
                                // page loop stops.
                                rdata = serial.ReadByte(1, 2000);
                                if (rdata[0] != 0xaa)
                                {
                                    if (serial.IsOpen)
                                    {
                                        serial.SendData(DeviceToolkit.ToByteArray(CMD.cmdAbort), false);
                                        rdata = serial.ReadByte(1, 200);
                                        serial.Close();
                                    }

                                    MessageBox.Show(pubXMLTable.Tables[0].Rows[5][pubLan].ToString());
                                    break;
                                }
                                progress++;
                                // Percent comes from pages done. With 3 pages, the reports are 33,
                                // 66 and 100.
                                int progress1 = (int)((float)progress / count1 * 100);

                                mediaDownload_bgWorker.ReportProgress(progress1);
                            }
                            // A closed port here means a page was rejected.
                            if (serial.IsOpen)
                            {
                                if (sum == size1)
                                {
                                    // After the last page, the device has up to 6000 ms to confirm
                                    // with 0x00. Any other byte aborts and ends the run.
                                    rdata = serial.ReadByte(1, delaytime);
                                    if (rdata[0] != 0x00)
                                    {
                                        serial.SendData(DeviceToolkit.ToByteArray(CMD.cmdAbort), false);
                                        rdata = serial.ReadByte(1, 200);
                                        serial.Close();
                                        MessageBox.Show(pubXMLTable.Tables[0].Rows[6][pubLan].ToString());
                                        break;
                                    }
                                }
                                else
                                {
                                    // The page loop ended before every byte was sent while the
                                    // port is still open, so the transfer is aborted and the run
                                    // stops.
                                    serial.SendData(DeviceToolkit.ToByteArray(CMD.cmdAbort), false);
                                    rdata = serial.ReadByte(1, 200);
                                    serial.Close();
                                    break;
                                }


                            }
                            else
                                break; // a block was not acknowledged; the other files are not tried

                        }
                        else
                        {
                            if (serial.IsOpen)
                            {
                                serial.SendData(DeviceToolkit.ToByteArray(CMD.cmdAbort), false);
                                rdata = serial.ReadByte(1, 200);
                                serial.Close();
                            }

                            MessageBox.Show(pubXMLTable.Tables[0].Rows[7][pubLan].ToString());
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception, whether from file, I/O or serial, aborts the device
                        // transfer if the port is still open and stops the remaining files. The
                        // error text is then shown.
                        if (serial.IsOpen)
                        {
                            serial.SendData(DeviceToolkit.ToByteArray(CMD.cmdAbort), false);
                            rdata = serial.ReadByte(1, 200);
                            serial.Close();
                        }

                        MessageBox.Show(ex.Message);
                        break;
                    }
                }

                // Passing the port as state tells the handler to refresh the playlist and device
                // list on the UI thread. ReportProgress does not wait for that, so the loop below
                // blocks until the handler clears lockbgwork.
                mediaDownload_bgWorker.ReportProgress(100, serial);
                while (lockbgwork)
                {
                    System.Threading.Thread.Sleep(100);
                }
                // An open port means no failure step closed it. The device is restarted, and the
                // message depends on whether any file was queued for upload.
                if (serial.IsOpen)
                {
                    serial.SendData(CMD.ReStart_R, false);
                    rdata = serial.ReadByte(1, 200);
                    serial.Close();
                    if (pendMediaCount == 0)
                        MessageBox.Show(pubXMLTable.Tables[0].Rows[8][pubLan].ToString());
                    else MessageBox.Show(pubXMLTable.Tables[0].Rows[9][pubLan].ToString());
                }
            }
            else
                MessageBox.Show(pubXMLTable.Tables[0].Rows[10][pubLan].ToString());

            System.GC.Collect();
            DateTime endTime = DateTime.Now;
            double secondsSpent = (endTime - beginTime).TotalSeconds;
     }

        // Dwonload ProgressBar Event
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void mediaDownload_bgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // A report of 0 changes the label only when a file name comes with it.
            if (e.ProgressPercentage == 0)
                if (e.UserState is string state)
                    LB_DwnMediaName.Text = state;
            // The worker only reports values from 0 to 100, matching the bar's range.
            td820_GprogressBar.Value = e.ProgressPercentage;
            if (e.ProgressPercentage == 100)
            {
                // Only the final report carries the port. lockbgwork is cleared even when the port
                // was closed; otherwise the worker would wait forever.
                if (e.UserState is CSerial serial)
                {
                    if (serial.IsOpen)
                    {
                        mediaPlayListDownload(serial);
                        getMediaList(serial);
                    }
                    //System handler process
                    lockbgwork = false;
                }

            }
        }

        // Download Finished Event
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void mediaDownloadFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs once the worker method returns, including its early returns, and re-enables the
            // controls.
            AllEnabled(true);
        }

        // Get Media List from VFD
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void getMediaList(CSerial serial)
        {
            // The property file path is framed the same way as the upload paths.
            string path = "A:\\property.fcpro";
            byte[] File_R = Encoding.GetEncoding(65001).GetBytes(path);
            byte[] File = new byte[File_R.Length + 2];
            Array.Copy(File_R, 0, File, 1, File_R.Length);
            File[0] = (byte)(File_R.Length + 1);

            serial.ClearComPortBuff();
            serial.SendData(DeviceToolkit.ToByteArray(CMD.cmdOpenFile), false);
            serial.SendData(File, false);
            // A reply of 0x00 means the device opened the file. Otherwise no rows are read and
            // devicedt stays empty.
            byte[] rdata = serial.ReadByte(1, 800, 0xff);
            byte[] reply = new byte[] { 0xaa };
            string[] vs = { pubXMLTable.Tables[0].Rows[19][1].ToString() };

            // Column names come from the saved setting, split by the separator in row 19. Columns
            // are added only when their count differs from the table's current column count.
            string[] namelist = Properties.Settings.Default.playListTitle.Split(vs, StringSplitOptions.RemoveEmptyEntries);
            int columncount = namelist.GetLength(0);
            if (devicedt.Columns.Count != columncount)
            {
                for (int i = 0; i < columncount; i++)
                    devicedt.Columns.Add(namelist[i], typeof(string));
                //mediaPlayListColumn
                devicedt.Columns[pubXMLTable.Tables[0].Rows[20][1].ToString()].MaxLength = 3;
                // These constraints make rows with missing or overlong fields fail when added.
                devicedt.Columns[pubXMLTable.Tables[0].Rows[20][1].ToString()].AllowDBNull = false;
                devicedt.Columns["FileName"].MaxLength = 255;
                devicedt.Columns["FileName"].AllowDBNull = false;
                devicedt.Columns[pubXMLTable.Tables[0].Rows[22][1].ToString()].MaxLength = 10;
                devicedt.Columns[pubXMLTable.Tables[0].Rows[22][1].ToString()].AllowDBNull = false;
                devicedt.Columns[pubXMLTable.Tables[0].Rows[23][1].ToString()].MaxLength = 255;
                devicedt.Columns[pubXMLTable.Tables[0].Rows[23][1].ToString()].AllowDBNull = false;
            }
            // Rows are cleared on every call so entries from an earlier read do not linger.
            devicedt.Clear();
            if (rdata[0] == 0x00)
            {
                // The 4-byte reply is not used. The next 5 bytes give the file size,
                // little-endian.
                byte[] rdata1 = serial.ReadByte(4, 800);
                byte[] rdata2 = serial.ReadByte(5, 800);
                // For example, {0x00, 0x30, 0, 0, 0} gives 12288. The fifth byte's product is a
                // long, and the Int32 cast keeps only the low 32 bits.
                Int32 size = (Int32)(rdata2[0] + rdata2[1] * 0x100 + rdata2[2] * 0x10000 + rdata2[3] * 0x1000000 + rdata2[4] * 0x100000000);
                int nextadd = 0;
                int ramsram = 8192;

                // One 0xaa is sent before the first chunk and one after each chunk. For 12288
                // bytes, the chunks are 8192 and 4096 bytes, with three replies in all.
                serial.SendData(reply, false);
                byte[] propertydata = new byte[size];
                while (nextadd < size)
                {
                    if (size - nextadd < ramsram)
                    {
                        serial.ReadData(ref propertydata, size - nextadd, nextadd, 1000);
                        nextadd += (size - nextadd);
                    }
                    else
                    {
                        serial.ReadData(ref propertydata, ramsram, nextadd, 1000);
                        nextadd += ramsram;
                    }
                    serial.SendData(reply, false);
                }
                string[] spandata = { pubXMLTable.Tables[0].Rows[24][1].ToString() };
                string data = Encoding.UTF8.GetString(propertydata);
                // Records are split by the separator in row 24. The loop below starts at index 1,
                // so the first piece never becomes a row.
                string[] allcontent = data.Split(spandata, StringSplitOptions.RemoveEmptyEntries);

                string[] spanobjct = { pubXMLTable.Tables[0].Rows[27][1].ToString(), pubXMLTable.Tables[0].Rows[25][1].ToString(), pubXMLTable.Tables[0].Rows[26][1].ToString() };

                for (int i = 1; i < allcontent.GetLength(0); i++)
                {
                    // Fields are split on any of three separators, with empty pieces dropped. A
                    // record needs at least as many fields as there are columns, or the indexing
                    // throws.
                    string[] splitobject = allcontent[i].Split(spanobjct, StringSplitOptions.RemoveEmptyEntries);
                    DataRow newRow = devicedt.NewRow();
                    for (int j = 0; j < columncount; j++)
                        newRow[namelist[j]] = splitobject[j];
                    devicedt.Rows.Add(newRow);
                }

            }
            // Runs even when the open failed, comparing against the now empty table.
            checkFileNeedDownload();
        }

        // Ckeck File Need Download Method
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void checkFileNeedDownload()
        {
            // The count starts at every list entry and drops by one per entry found on the device.
            int needDownloadCount = mediaList.Items.Count;
            for (int i = 0; i < mediaList.Items.Count; i++)
            {
                // The text of the second subitem is compared exactly with each device row's
                // FileName.
                string fileName = mediaList.Items[i].SubItems[1].Text;
                foreach (DataRow item in devicedt.Rows)
                {
                    string deviceFileName = item["FileName"].ToString();
                    if (deviceFileName == fileName)
                    {
                        // Status goes into the fifth subitem. Each non-matching row overwrites it
                        // with the "needed" text until a match replaces it and breaks. With no
                        // device rows, the status keeps its old text.
                        mediaList.Items[i].SubItems[4].Text = pubXMLTable.Tables[0].Rows[28][pubLan].ToString();
                        needDownloadCount--;
                        break;
                    }
                    else
                        mediaList.Items[i].SubItems[4].Text = pubXMLTable.Tables[0].Rows[29][pubLan].ToString();
                }
            }
            // For example, 5 entries with 3 found on the device gives "2" plus the suffix from row
            // 30, column 1 rather than the language column.
            if (needDownloadCount > 0)
            {
                LB_mediaNeedUpdateCount.Text = needDownloadCount.ToString()+ pubXMLTable.Tables[0].Rows[30][1];
            }
            else
            {
                LB_mediaNeedUpdateCount.Text = pubXMLTable.Tables[0].Rows[31][pubLan].ToString();
            }
        }
        #endregion



        #region Method
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // components is released only on an explicit Dispose, not from the finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base Form then releases its own resources in both cases.
            base.Dispose(disposing);
        }


        #endregion
    }
}
