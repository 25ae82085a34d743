/*
 * Runs a firmware update over a serial port, plus a test panel that builds hex command strings for
 * the attached display and sends them. The update sends my_CMD[2] on the chosen port and rescans
 * the list from OPOSReg.GetPortInf until an entry matching my_CMD[52] appears. It then reopens
 * that port, sends a header with version, CRC32 and length, streams the image in acknowledged
 * blocks and ends by sending CMD.ReStart_R. Test buttons go through Bt_Test_Click to Text_show or
 * Codepage, whose hex text goes to Send. Send opens a port per call and, in its finally, closes it
 * and calls AllEnabled(true). The fields first and blink carry state between calls, and
 * GB_Codepage.Text, set by button4_Click, picks the code page branch.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using static VFD_Setup.DeviceToolkit;

namespace VFD_Setup
{
    public partial class Form1 : Form
    {
        #region 通訊埠設置
        #region FUNC: UPDATE ON TD820


        /// <summary>
        /// Returns true only when every step succeeds and the port is still open at the end, where
        /// the restart command goes out. Each failure closes the port and either returns false
        /// directly or falls through to the final return false. The first open uses the port and
        /// baud rate picked on the form; later steps use the port name found by the rescan, with
        /// the same baud rate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool UpdateTD820(byte[] Bin)
        {
            // 創建CSerial 物件串口類別 選取的串口參數
            CSerial myComPortTool = new CSerial();
            // COMselect_CB text must hold a space after the port name: IndexOf returns -1
            // otherwise, and Substring throws outside any try in this method.
            string mPortName = COMselect_CB.Text.Substring(0, COMselect_CB.Text.IndexOf(' '));
            int mBaudRate = ToInt(Baudselect_CB.Text);
            // 開啟串口
            if (!myComPortTool.Open(mPortName, mBaudRate))
                return false;

            myComPortTool.ClearComPortBuff();
            myComPortTool.SendData(ToByteArray(my_CMD[2]), false);

            // 讀取測試
            byte[] reByte = myComPortTool.ReadByte(1, 200);
            // The port is closed before the rescan; the update continues only on the port name the
            // rescan returns.
            myComPortTool.Close();

            // 初始化變數
            label10.Text = my_CMD[1];
            string ReturnStr = "";    // 變數:上傳端口號
            int i = 0;                // 偵錯計時
            // 等待搜尋
            do
            {
                // 沉睡0.5秒
                Thread.Sleep(500);
                // 搜尋名稱
                var portInfo = OPOSReg.GetPortInf();

                int findindex = portInfo.Length;

                rePortName = null;
                rePortPV = null;
                reCOMport = null;
                rePortSN = null;


                // Each pass rebuilds the four form arrays, sized to the current port count, so no
                // entry from an earlier pass survives.
                reCOMport = new string[(findindex)];
                rePortPV = new string[(findindex)];
                rePortSN = new string[(findindex)];

                for (int index = (0); index < (findindex); index++)
                {
                    // Entries are parsed by fixed offsets: the text before '#' is PV and the 8
                    // characters after '#' are SN. The remainder starts 10 characters past PV, and
                    // the COM name runs to the next space. Example "ABC#12345678 COM5 x": PV
                    // "ABC", SN "12345678", remainder from index 13 is "COM5 x", port "COM5". An
                    // entry without '#' or without a space after the port makes Substring throw.
                    rePortPV[index] = portInfo[index].Substring(0, portInfo[index].IndexOf('#'));
                    rePortSN[index] = portInfo[index].Substring(rePortPV[index].Length + 1, 8);
                    portInfo[index] = portInfo[index].Substring(rePortPV[index].Length + 10);
                    reCOMport[index] = portInfo[index].Substring(0, portInfo[index].IndexOf(' '));

                    // The first entry whose PV contains my_CMD[52] wins; the break leaves later
                    // slots of this pass null.
                    if (rePortPV[index].Contains(my_CMD[52]))
                    {
                        ReturnStr = reCOMport[index];
                        break;
                    }

                }
                // At most 10 passes 500 ms apart, about five seconds; if ReturnStr is still empty,
                // the method falls to return false.
                i++;
            } while (ReturnStr.Length == 0 & i < (10));

            // 找到更新驅動端口號
            if (ReturnStr.Length > 0)
            {
                // 開啟新端口號(一拔一插後的端口號)
                if (!myComPortTool.Open(ReturnStr, mBaudRate))
                {
                    AllEnabled(true);
                    label10.Text = "找不到端口" + ReturnStr + "，更新失敗!";
                    return false;
                }

                // 讀取驅動請求
                myComPortTool.SendData(ToByteArray(my_CMD[53]), false);

                // 讀取測試
                reByte = myComPortTool.ReadByte(1, 800);
                // 170 (0xAA) is the reply treated as success here and after every data block;
                // anything else closes the port and returns false.
                if (reByte[0] != (170))
                {
                    myComPortTool.Close();
                    label10.Text = my_CMD[54] + "，更新失敗!";
                    return false; // 接收失敗
                }

                // 發送內容
                // 初始化第二條命令
                // == 29 73 176 2 == GS I 176
                byte[] LineHead_CMD = new byte[] { 0x1D, 0x49, 0xB0, 0x2 };
                string myCommStr = my_CMD[47];
                // Code page 65001 is UTF-8, so the version string goes out as UTF-8 bytes.
                byte[] VersionByte = Encoding.GetEncoding(65001).GetBytes(myCommStr);

                // 第三條命令 == 版本字串數目(2)

                byte[] ThirdCommandByte = new byte[VersionByte.Length + 2];
                Array.Copy(
                    sourceArray: VersionByte,
                    sourceIndex: 0,
                    destinationArray: ThirdCommandByte,
                    destinationIndex: 1,
                    length: VersionByte.Length);

                // The array is a length byte, the version bytes and a trailing zero left from
                // array creation; the length byte counts the version bytes plus that zero. Example
                // "V1.2": 4 bytes, array of 6: [5, 'V', '1', '.', '2', 0].
                ThirdCommandByte[0] = (byte)(VersionByte.Length + 1);

                // 第六條命令== 埠號建議等待時間(4)            
                FUprogressBar.Maximum = 100;
                FUprogressBar.Value = 0;
                try
                {
                    int blockSize = 8192;      // 一次寫入的量
                    int finishTimeout = 6000;  // 暫存檔變數
                    byte[] data = Bin;
                    // The image length is sent as four little-endian bytes followed by a zero
                    // byte; a 70000-byte image (0x00011170) gives 70 11 01 00 00.
                    byte[] OtherInf = new byte[] {
                        (byte)(data.Length & 0xFF),
                        (byte)((data.Length >> 8) & 0xFF),
                        (byte)((data.Length >> 16) & 0xFF),
                        (byte)((data.Length >> 24) & 0xFF),
                        0x00 }; // 第六條命令: 建議等待時間

                    int bufcount = 0;

                    var crc = Crc32.Create();
                    // The CRC32 covers the whole image. The header sent is LineHead_CMD, then
                    // ThirdCommandByte, the CRC bytes and OtherInf, in that order.
                    byte[] crc32 = crc.ComputeHash(data);

                    // 合併命令
                    var mydata = LineHead_CMD.Concat(ThirdCommandByte).Concat(crc32).Concat(OtherInf).ToArray();

                    // 請求更新
                    myComPortTool.SendData(mydata, false);

                    // 接收讀取 錯誤返回值="0"
                    reByte = myComPortTool.ReadByte(1, 200);

                    // A reply of 0 means the device accepted the header. Any other reply skips the
                    // transfer and closes the port, so the update ends as failed.
                    if (reByte[0] == (0))
                    {
                        // One 8192-byte buffer is reused for every block. For the last short block
                        // only fileSize - idx bytes are copied and written, so bytes left from the
                        // previous block are not sent.
                        byte[] pDataBuffer = new byte[blockSize];
                        var fileSize = data.Length;
                        var idx = 0; // 0 based index counter

                        // 顯示進度
                        label10.Text = my_CMD[21];

                        // Example: a 20000-byte image goes out as 8192, 8192 and 3616 bytes, each
                        // followed by a wait of up to 2000 ms for 170. idx ends equal to fileSize
                        // only if every block was acknowledged.
                        while (idx < fileSize)
                        {
                            if (fileSize - idx < blockSize)
                            {
                                Array.Copy(data, idx, pDataBuffer, 0, fileSize - idx);
                                myComPortTool.ComPortWrite(pDataBuffer, 0, fileSize - idx);
                                idx += fileSize - idx;
                            }
                            else
                            {
                                Array.Copy(data, idx, pDataBuffer, 0, pDataBuffer.Length);
                                myComPortTool.ComPortWrite(pDataBuffer, 0, pDataBuffer.Length);
                                idx += blockSize;
                            }
                            // 讀取測試
                            reByte = myComPortTool.ReadByte(1, 2000);
                            // A reply other than 170 sends my_CMD[3] if the port is open, closes
                            // it and leaves the loop with idx below fileSize. The closed port
                            // makes the checks below skip the restart, so the method returns
                            // false.
                            if (reByte[0] != (170))
                            {
                                if (myComPortTool.IsOpen)
                                {
                                    myComPortTool.SendData(ToByteArray(my_CMD[3]), false);
                                    reByte = myComPortTool.ReadByte(1, 200);
                                    myComPortTool.Close();
                                }

                                label10.Text = my_CMD[5];
                                break;
                            }
                            bufcount += 1; // 資料傳indexC次
                        }

                        // After a full transfer the device gets up to finishTimeout (6000 ms) to
                        // reply 0. A non-zero reply sends my_CMD[3] and closes the port, which
                        // also leads to false.
                        if (myComPortTool.IsOpen)
                        {
                            // 傳輸正常
                            if (idx == fileSize)
                            {
                                FUprogressBar.Value = 100;
                                // 任務完成程式
                                reByte = myComPortTool.ReadByte(1, finishTimeout);

                                if (reByte[0] != (0))
                                {
                                    // Updata錯誤
                                    myComPortTool.SendData(ToByteArray(my_CMD[3]), false);
                                    reByte = myComPortTool.ReadByte(1, 200);
                                    myComPortTool.Close();
                                    label10.Text = my_CMD[10];
                                }
                            }
                            else
                            {
                                // 請求停止
                                myComPortTool.SendData(ToByteArray(my_CMD[3]), false);
                                reByte = myComPortTool.ReadByte(1, 200);
                                myComPortTool.Close();
                            }
                        }
                    }
                    else
                        myComPortTool.Close();

                    // Reaching here with the port open means the header, all blocks and the final
                    // reply succeeded; only then is the restart sent and true returned.
                    if (myComPortTool.IsOpen)
                    {
                        // 請求重啟
                        myComPortTool.SendData(CMD.ReStart_R, false);
                        reByte = myComPortTool.ReadByte(1, 200);
                        myComPortTool.Close();
                        return true;
                    }
                }
                catch (Exception)
                {
                    // An exception from the header build onward closes the port and returns false
                    // without updating label10.
                    myComPortTool.Close();
                    return false;
                }


            }

            return false;

        }
        #endregion
        #endregion
        #region 按鈕動作
        #region 測試事件

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Bt_Test_Click(object sender, EventArgs e)
        {
            #region 發送面板
            // Dispatches on the clicked control. The code page mode checks (GB_Codepage.Text ==
            // my_Text[2]) must come before the plain Bt_Codepage checks, or buttons 1 to 3 would
            // always hit the 32/64/96 cases. In that mode buttons 1 to 4 chart from 128, 160, 192
            // and 224; otherwise buttons 1 to 3 use 32, 64 and 96, and Bt_Codepage04 sends
            // nothing. Bt_AllText runs Send's demo, which ignores the empty data.
            if (sender.Equals(Bt_Text01))
                Send(Text_show());
            else if (sender.Equals(Bt_Text02))
                Send(Text_show(true));
            else if (sender.Equals(Bt_Text03))
                Send("".PadRight(60).Replace(" ", "\r\n") + "左邊區塊");
            else if (sender.Equals(Bt_AllText))
                Send("", 2);
            else if (sender.Equals(Bt_Codepage01) && GB_Codepage.Text == my_Text[2])
                Send(Codepage(128));
            else if (sender.Equals(Bt_Codepage02) && GB_Codepage.Text == my_Text[2])
                Send(Codepage(160));
            else if (sender.Equals(Bt_Codepage03) && GB_Codepage.Text == my_Text[2])
                Send(Codepage(192));
            else if (sender.Equals(Bt_Codepage04) && GB_Codepage.Text == my_Text[2])
                Send(Codepage(224));
            else if (sender.Equals(Bt_Codepage01))
                Send(Codepage(32));
            else if (sender.Equals(Bt_Codepage02))
                Send(Codepage(64));
            else if (sender.Equals(Bt_Codepage03))
                Send(Codepage(96));
            #endregion
        }
        /// <summary>
        /// Builds the hex command text for Text_T in layers: encoded text, code page select in
        /// front, reverse wrapper around both, blink suffix, optional position prefix, and 11FF04
        /// in front when first is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string Text_show(bool Textat = false)
        {
            string data = string.Empty;
            // With nothing selected, WordCode is empty. ToInt then decides the encoding, and a
            // failure falls back to 437; no code-page command goes out.
            var WordCode = CB_Codepage.SelectedIndex > -1 ? CB_Codepage.SelectedItem.ToString().ToUpper() : "";
            Encoding en;
            try
            {
                // Item text containing JAPAN maps to code page 932; other text goes through ToInt.
                // If GetEncoding throws, the catch shows a message and uses 437.
                en = Encoding.GetEncoding(WordCode.Contains("JAPAN") ? 932 : ToInt(WordCode));
            }
            catch
            {
                //*** 這個頁面不支持發生未知狀況 0522
                System.Windows.Forms.MessageBox.Show("編碼頁" + WordCode + " !!!不支持，將顯示英文437!!!");
                en = Encoding.GetEncoding(437);
            }
            //取得內文
            data = BitConverter.ToString(en.GetBytes(Text_T.Text)).Replace("-", "") + 0;
            //加上編碼頁命令
            if (CB_Codepage.SelectedIndex > -1) data = "1D490B" + string.Format("{0:X2}", iCodePageList[CB_Codepage.SelectedIndex]) + data;
            //判斷是否要反白
            if (Ck_R.Checked) data = "1B70000F" + data + "1B7401";
            //判斷是否要閃爍
            if (Ck_B.Checked)
            {
                // blink stays true while Ck_B is checked, so every frame carries 1B7F9B. After it
                // is unchecked, the next call appends 1B7F00 once and clears the flag.
                blink = true;
                data += "1B7F9B"; // 強制閃爍
            }
            //關閉閃爍 (當閃爍取消, 並且 之前blink = true)
            if (Ck_B.Checked == false & blink == true) { blink = false; data += "1B7F00"; }

            //判斷左右區塊是否有啟動
            if (Textat)
            {
                // Column accepts only 1 or 2 and row 1 to 20. A non-number or out-of-range value
                // falls back to 1 and writes 1 back into the text box; the thrown exception only
                // serves to reach that catch.
                int col = 0;
                int row = 0;
                try
                {
                    col = Convert.ToInt32(Text_R.Text);
                    if (col > 2 || col < 1) throw new Exception("範圍為1-2");

                }
                catch
                {
                    col = 1;
                    Text_R.Text = "1";
                }

                try
                {
                    row = Convert.ToInt32(Text_C.Text);
                    if (row > 20 || row < 1) throw new Exception("範圍為1-2");
                }
                catch
                {
                    row = 1;
                    Text_C.Text = "1";
                }

                // The position prefix depends on the display type in CB_Basic05. 22H sends column
                // then row; 22A, 22B and the default send row then column. 41H sends one byte, col
                // * 20 + row: column 2, row 5 gives 45, written as 2D.
                string sVFDKind = CB_Basic05.Text.ToUpper();

                if (sVFDKind.Contains("22H"))
                    data = "1F2428000101" + string.Format("{0:X2}", col) + string.Format("{0:X2}", row) + data;
                else if (sVFDKind.Contains("41H"))
                    data = "1F2428000101" + "1B551F420400" + string.Format("{0:X2}", (col * 20 + row)) + data;
                else if (sVFDKind.Contains("22A"))
                    data = "1F2428000100" + string.Format("{0:X2}", row) + string.Format("{0:X2}", col) + data; //*** 0623 22A+ NB9005 
                else if (sVFDKind.Contains("22B"))
                    data = "1F2428000100" + string.Format("{0:X2}", row) + string.Format("{0:X2}", col) + data; //*** 0623 22B+
                else
                    data = "1F2428000101" + string.Format("{0:X2}", row) + string.Format("{0:X2}", col) + data;
            }

            //判斷是不是第一發送命令，第一次發送命令發送11FF04清除所有設置
            if (first)
            {
                // Clearing first here means only the first frame after it is set carries 11FF04.
                first = false;
                data = "11FF04" + data;
            }
            return data;
        }

        /// <summary>
        /// Builds a two-row, 20-column character chart: row one holds Start to Start+15, row two
        /// Start+16 to Start+31. The last four cells of each row stay spaces (0x20). Start 224, the
        /// largest used, gives E0 to EF and F0 to FF, so no byte overflows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string Codepage(byte Start)
        {
            byte[] page = new byte[40];
            //填充獨立的內容
            for (int i = 0; i < page.Length; i++) page[i] = 0x20;

            //填充20*2的字
            for (int i = 0; i < 16; i++)
            {
                page[i] = Start;
                page[i + 20] = (byte)(Start + 16);
                Start += 1;
            }

            //填充編碼
            string codep;
            try
            {
                if (GB_Codepage.Text == my_Text[2])
                    codep = iCodePageList[CB_Codepage.SelectedIndex].ToString("X2");
                else
                    codep = iInterCharList[CB_InterChar.SelectedIndex].ToString("X2");
            }
            catch
            {
                // With no list entry selected, or the index out of range, no code page or
                // character set byte goes out.
                codep = "";
            }

            //取得內文
            string data = BitConverter.ToString(page).Replace("-", "");

            //開始判斷行與角
            string Kind_data = CB_Basic05.Text.ToUpper();

            //開始定義發送端命令
            string RData = string.Empty;

            //添加命令字裡
            string codePageCmd = _sCodePageList != null && _sCodePageList.Length > 1 && codep.Length > 0 ? "1D490B" + codep : "";

            // In code page mode, codePageCmd is empty unless _sCodePageList has more than one
            // entry and codep was found. The four named display types get the two 40-digit rows
            // back to back; other types get 010403 before row one and 010402 before row two.
            if (GB_Codepage.Text == my_Text[2])
            {
                if (Kind_data.Contains("22H") | Kind_data.Contains("41H") | Kind_data.Contains("22A") | Kind_data.Contains("22B"))//*0618
                    RData = "1F2428000100" + codePageCmd + data.Substring(0, 40) + data.Substring(40, 40); //1F2428000100+X行+X列+CodePage+字串
                else
                    RData = "1F2428000100" + codePageCmd + "010403" + data.Substring(0, 40) + "010402" + data.Substring(40, 40); //1F2428000100+X行+X列+CodePage+字串
            }

            else
            {
                // In the other mode the character set byte in codep goes out raw after 010403,
                // with no 1D490B in front.
                RData = "1F2428000100" + "010403" + codep + data.Substring(0, 40) + data.Substring(40, 40);//1F2428000100+X行+X列+CodePage+字串
            }

            return RData;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CB_Codepage_DropDown(object sender, EventArgs e)
        {
            // The list is filled on first drop-down by calling the refresh handler with null
            // arguments.
            if (CB_Codepage.Items.Count < 1)
                Bt_ReCodepage_Click(null, null);
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Bt_ReCodepage_Click(object sender, EventArgs e)
        {
            // Get_Bt_Click runs first. Copying the items and then SelectedIndex keeps both tabs on
            // the same entry, and a -1 selection copies as none.
            Get_Bt_Click(null, null);
            // The lists Get read into the Basic tab are the ones this tab sends from.
            CB_Codepage.Items.Clear();
            CB_Codepage.Items.AddRange(CB_Basic04.Items.Cast<object>().ToArray());
            CB_Codepage.SelectedIndex = CB_Basic04.SelectedIndex;
            CB_InterChar.Items.Clear();
            CB_InterChar.Items.AddRange(CB_Basic03.Items.Cast<object>().ToArray());
            CB_InterChar.SelectedIndex = CB_Basic03.SelectedIndex;
        }


        #endregion
        #region 通用發送 (已得到軟體通訊埠)
        /// <summary>
        /// Returns a one-byte array holding 0, except in type 1 single-port mode, where
        /// TransferComplete's result is returned. type 0 sends the hex text, type 1 can fan out to
        /// several ports, and type 2 runs a demo and ignores data. The finally runs on every exit,
        /// including the early return when the port will not open.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] Send(string data, int type = 0)
        {
            // 創建CSerial 物件串口類別 選取的串口參數
            CSerial myComPortTool = new CSerial();

            // 創建返回值 - 除了讀取其他的都回傳[0]
            byte[] reByte = new byte[1];

            try
            {
                AllEnabled(false); // 萬用關閉所有元件

                // 取得Index
                string s = COMselect_CB.Text.Substring(0, COMselect_CB.Text.IndexOf(' '));

                // 創建CSerial 物件串口類別 選取的串口參數
                int mBaudRate = 0;
                // With checkBox2 on, the baud rate is textBox1 plus 100 and is written back, so
                // each send steps it up: 9600 gives 9700, the next call 9800.
                if (checkBox2.Checked)
                {
                    mBaudRate += ToInt(textBox1.Text); // 額外加
                    mBaudRate += 100; // 預設加
                    textBox1.Text = mBaudRate.ToString();
                }
                else
                    mBaudRate = ToInt(Baudselect_CB.Text);

                // 開啟串口
                if (!myComPortTool.Open(s, mBaudRate))
                {
                    // In repeat mode a failed open waits 500 ms before returning.
                    if (CK_Repeatmode.Checked) Thread.Sleep(500);
                    return reByte;
                }

                myComPortTool.ClearComPortBuff();

                // 發送測試
                if (type == 0)
                {
                    myComPortTool.SendData(ToByteArray(data), false);
                }
                else if (type == 1)
                {

                    int MultController = 0;// 0527 一鍵發送多控
                    // Only in RDmode with gTSMI_COM populated are checked entries counted. With
                    // two or more, the selected port is closed and data goes to each checked port
                    // in turn: opened, cleared, written and closed. reByte stays [0].
                    if (RDmode && gTSMI_COM != null && gTSMI_COM.Length != 0)
                    {
                        for (int iTSMI_COM = 0; iTSMI_COM < gTSMI_COM.Length; iTSMI_COM++)
                            if (gTSMI_COM[iTSMI_COM].Checked) MultController += 1;

                        if (MultController > 1)
                        {
                            myComPortTool.Close();
                            for (int iTSMI_COM = 0; iTSMI_COM < gTSMI_COM.Length; iTSMI_COM++)
                            {
                                if (gTSMI_COM[iTSMI_COM].Checked)
                                {
                                    s = gTSMI_COM[iTSMI_COM].Text.Substring(0, gTSMI_COM[iTSMI_COM].Text.IndexOf(' '));
                                    myComPortTool.Open(s, mBaudRate);
                                    myComPortTool.ClearComPortBuff();
                                    myComPortTool.SendData(ToByteArray(data), false);
                                    myComPortTool.Close();
                                }
                            }
                        }
                    }

                    // With one or no checked entry, data goes to the selected port. Below 9600
                    // baud the buffer check runs first, and TransferComplete's bytes become the
                    // return value.
                    if (MultController <= 1)  // 0527 一鍵發送多控
                    {
                        myComPortTool.SendData(ToByteArray(data), false);

                        if (mBaudRate < 9600)
                            myComPortTool.CheckComPortBuffSize(1, 1000);

                        reByte = myComPortTool.TransferComplete(11, 999);
                    }
                }
                else if (type == 2)
                {
                    // The demo locks the text and code page panels, clears reverse and blink, and
                    // sets first so its first frame starts with 11FF04. DoEvents lets the form
                    // repaint before the sends and sleeps block the UI thread.
                    GB_Text.Enabled = GB_Codepage.Enabled = Ck_R.Checked = Ck_B.Checked = false;
                    first = true;
                    Application.DoEvents();
                    Text_T.Text = my_Txt[0];
                    // Four frames of my_Txt[0] follow: plain for 1 s, reversed for 1 s, blinking
                    // for 2 s, then reversed and blinking for 2 s. Each Text_show call reads the
                    // check boxes just set.
                    myComPortTool.SendData(ToByteArray(Text_show()), false);
                    Thread.Sleep(1000);
                    Ck_R.Checked = true;
                    myComPortTool.SendData(ToByteArray(Text_show()), false);
                    Thread.Sleep(1000);
                    Ck_R.Checked = false;
                    Ck_B.Checked = true;
                    myComPortTool.SendData(ToByteArray(Text_show()), false);
                    Thread.Sleep(2000);
                    Ck_R.Checked = true;
                    myComPortTool.SendData(ToByteArray(Text_show()), false);
                    Thread.Sleep(2000);
                    myComPortTool.SendData(ToByteArray("".PadRight(40).Replace(" ", "\r\n")), false);
                    Thread.Sleep(100);
                    Text_T.Text = my_Txt[2];
                    // blink is still true from the blinking frames, so clearing Ck_B makes the
                    // first positioned frame (column 1, row 1) also carry 1B7F00.
                    Ck_R.Checked = Ck_B.Checked = false;

                    //左右區塊字體大小
                    for (int i = 1; i < 3; i++)
                    {
                        // Every column 1 to 2 and row 1 to 20 gets my_Txt[2], 40 frames 100 ms
                        // apart. Text_show reads the position back from Text_R and Text_C.
                        for (int j = 1; j < 21; j++)
                        {
                            Text_R.Text = Convert.ToString(i);
                            Text_C.Text = Convert.ToString(j);
                            myComPortTool.SendData(ToByteArray(Text_show(true)), false);  //要發送的文字,命令行列開啟
                            Thread.Sleep(100);
                            Application.DoEvents();
                        }
                    }
                    Text_T.Text = my_Txt[0];
                    Thread.Sleep(1000);
                    myComPortTool.SendData(ToByteArray("".PadRight(40).Replace(" ", "\r\n")), false);
                    GB_Text.Enabled = GB_Codepage.Enabled = true;
                }

                return reByte;
            }
            catch (Exception ex)
            {
                // An exception shows its message, skips the return above and ends at the final
                // return with whatever reByte held.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myComPortTool.Close();
                GC.Collect();
                AllEnabled(true); // 萬用啟動所有元件
            }
            return reByte;
        }
        #endregion
        #region 底下三個按鍵的動作
        /// <summary>
        /// Toggles the test panel between code page mode and the other mode. Code page mode sets
        /// GB_Codepage.Text to my_Text[2] and shows the code page list with four buttons; the other
        /// mode sets my_Text[3] and shows the character set list with three buttons. Bt_Test_Click
        /// and Codepage read GB_Codepage.Text to pick the mode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void button4_Click(object sender, EventArgs e)
        {

            button4.Enabled = false;
            if (button4.Text == my_Text[7])
            {
                CB_InterChar.Visible = true;
                CB_Codepage.Visible = Bt_Codepage04.Visible = false;
                button4.Text = my_Text[4];
                GB_Codepage.Text = my_Text[3];
                Bt_Codepage01.Text = "128";
                Bt_Codepage02.Text = "192";
                Bt_Codepage03.Text = "224";
            }
            else
            {
                CB_InterChar.Visible = false;
                CB_Codepage.Visible = Bt_Codepage04.Visible = true;
                button4.Text = my_Text[7];
                GB_Codepage.Text = my_Text[2];
                Bt_Codepage01.Text = "32";
                Bt_Codepage02.Text = "64";
                Bt_Codepage03.Text = "96";
                Bt_Codepage04.Text = "128";
            }
            button4.Enabled = true;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Text_T_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter (key value 13) acts as a click on Bt_Text01, sending Text_T with no position
            // prefix.
            if (e.KeyValue == 13) Bt_Test_Click(Bt_Text01, null);
        }

        #endregion
        #endregion
    }
}
