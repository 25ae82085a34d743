/*
 * Loads a device settings string into the setup form, probes the serial port for firmware and
 * model, picks an ANSI code page from the code-page and country lists, and keeps two message lines
 * in sync between plain text boxes and rows of per-character hex cells. test2set splits the
 * settings string into values, combo-box lists and keyed records, fills the controls from them,
 * and hands the message text to SetMessage. SetMessage runs the Msg01_Leave/Msg02_Leave encoders,
 * which write hex into the first cell of MsgL1/MsgL2. The cell TextChanged handlers call
 * Text_Change, which cascades overflow into the next cells. The handlers and Text_Change share the
 * paste and move counters, and acp and iMsgL decide how text becomes hex.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using System.Text;

using File = System.IO.File;
using System.Security.Cryptography;
using System.IO.Compression;
using FFmpeg.NET;
using Microsoft.Win32;
using System.Drawing.Drawing2D;
using System.Net.NetworkInformation;
using System.Media;
using System.Management;

namespace VFD_Setup
{
    public partial class Form1 : Form
    {
        #region OLED_V4.22- Function

        /// <summary>
        /// Sections are split on "&lt;bk&gt;": the first holds the values, the second the combo-box
        /// lists, and any later ones are keyed records. Returns false if any step throws, such as a
        /// missing field or a non-numeric index, and true otherwise; controls already filled before
        /// the throw keep their new contents.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool test2set(string oSet, string CBtext = "")
        {
            try
            {
                // "<#>" separates fields within a section or record, and "^*!!*^" separates items
                // within one list field.
                string[] splitText = { "<#>" };
                string[] fsplitText = { "^*!!*^" };
                string[] tmp, tmpSET;
                // Only when no list text is passed in are the "<bk>" sections read, so a caller
                // that supplies CBtext skips all keyed records.
                if (CBtext == "")
                {
                    string[] bkSplitText = { "<bk>" };
                    string[] temp = oSet.Split(bkSplitText, StringSplitOptions.RemoveEmptyEntries);
                    // Example: "A<bk>B" gives oSet "A" and CBtext "B"; a string without "<bk>" is
                    // left as the values section.
                    if (temp.Length > 1)
                    {
                        oSet = temp[0];
                        CBtext = temp[1];
                    }
                    // Every section from the third on is a record, and its first field names its
                    // kind; bDownload is set as soon as any record is present.
                    if (temp.Length > 2)
                    {
                        bDownload = true;
                        for (int iFVer = 2; iFVer < temp.Length; iFVer++)
                        {
                            // Doubled quote pairs are stripped before splitting, so
                            // "VFD_Logo<#>1<#>5" yields ["VFD_Logo", "1", "5"].
                            string[] strVER = temp[iFVer].Replace("\"\"", "").Split(splitText, StringSplitOptions.RemoveEmptyEntries);
                            switch (strVER[0])
                            {
                                case "00":
                                    iBaudRateList = iScreenModeList = iInterCharList = iCodePageList = iCommandModeList = null;
                                    iBaudRateList = DeviceToolkit.SplitToInts(strVER[1], fsplitText);
                                    iScreenModeList = DeviceToolkit.SplitToInts(strVER[2], fsplitText);
                                    iInterCharList = DeviceToolkit.SplitToInts(strVER[3], fsplitText);
                                    iCodePageList = DeviceToolkit.SplitToInts(strVER[4], fsplitText);
                                    iCommandModeList = DeviceToolkit.SplitToInts(strVER[5], fsplitText);
                                    break;
                                // In each of the five fields the first character is the checkbox
                                // flag and the text starts at index 2, so "1 v2" gives a checked
                                // box and the text "v2".
                                case "VFD_Flist":
                                    textBox01.Text = strVER[1].Substring(2);
                                    textBox02.Text = strVER[2].Substring(2);
                                    textBox03.Text = strVER[3].Substring(2);
                                    textBox05.Text = strVER[4].Substring(2);
                                    textBox08.Text = strVER[5].Substring(2);
                                    checkBox01.Checked = strVER[1][0] == '1';
                                    checkBox02.Checked = strVER[2][0] == '1';
                                    checkBox03.Checked = strVER[3][0] == '1';
                                    checkBox05.Checked = strVER[4][0] == '1';
                                    checkBox08.Checked = strVER[5][0] == '1';
                                    break;
                                // Both the supported and the current flag lists need at least
                                // eight entries. A box is enabled when its supported flag is 1 and
                                // checked when its current flag is 1, and groupBox4 is shown only
                                // in RDmode when the supported flags add up to more than zero.
                                case "VFD_SandPList":
                                    bAdvSup00 = bAdvSet00 = null;
                                    bAdvSup00 = DeviceToolkit.SplitToInts(strVER[1], fsplitText);
                                    bAdvSet00 = DeviceToolkit.SplitToInts(strVER[2], fsplitText);
                                    CheckBox[] ckAdvSP = { CK_SP01, CK_SP02, CK_SP03, CK_SP04, CK_SP05, CK_SP06, CK_SP07, CK_SP08 };
                                    int iAdvChk = 0;
                                    for (int iAdv = 0; iAdv < ckAdvSP.Length; iAdv++)
                                    {
                                        iAdvChk += bAdvSup00[iAdv];
                                        ckAdvSP[iAdv].Enabled = bAdvSup00[iAdv] == 1;
                                        ckAdvSP[iAdv].Checked = bAdvSet00[iAdv] == 1;
                                    }
                                    if (RDmode && iAdvChk > 0) groupBox4.Visible = true;
                                    else groupBox4.Visible = false;
                                    break;
                                // The seconds value passes through ToInt before display. The
                                // optional fourth field is a "^*!!*^" list that replaces the items
                                // of LxB_G.
                                case "VFD_Logo":
                                    CK_MsgLogo.Checked = strVER[1][0] == '1';
                                    TX_Gsec.Text = DeviceToolkit.ToInt(strVER[2]).ToString();
                                    if (strVER.Length > 3)
                                    {
                                        string[] gV = strVER[3].Replace("\"\"", "").Split(fsplitText, StringSplitOptions.RemoveEmptyEntries);
                                        LxB_G.Items.Clear();
                                        LxB_G.Items.AddRange(gV);
                                    }
                                    break;
                                case "VFD_MS4":
                                    string[] cbText = strVER[1].Split(',');
                                    TX_Msg4_01.Text = strVER[2];
                                    TX_Msg4_02.Text = strVER[3];
                                    if (strVER.Length > 4) TX_Msg4_03.Text = strVER[4];
                                    if (strVER.Length > 5) TX_Msg4_04.Text = strVER[5];
                                    Scroll4_CK1.Checked = cbText[0] == "1";
                                    Scroll4_CK2.Checked = cbText[1] == "1";
                                    Scroll4_CK3.Checked = cbText[2] == "1";
                                    Scroll4_CK4.Checked = cbText[3] == "1";
                                    break;
                                // Every field after the key becomes one line of the playList
                                // setting, which is saved before TP_TDGraphic_Init and
                                // checkFileNeedDownload run.
                                case "VFD_TPList":
                                    StringBuilder sbPlayPath = new StringBuilder();
                                    for (int iT = 1; iT < strVER.Length; iT++)
                                    {
                                        sbPlayPath.AppendLine(strVER[iT]);
                                    }
                                    VFD_Setup.Properties.Settings.Default.playList = sbPlayPath.ToString();
                                    VFD_Setup.Properties.Settings.Default.Save();
                                    TP_TDGraphic_Init();
                                    checkFileNeedDownload();
                                    break;
                                // These two models send no screen-mode list, so iScreenModeList
                                // stays null and the remaining lists sit one field earlier than in
                                // an "00" record.
                                case "VP550B":
                                case "CD-2000B":
                                    iBaudRateList = iScreenModeList = iInterCharList = iCodePageList = iCommandModeList = null;
                                    iBaudRateList = DeviceToolkit.SplitToInts(strVER[1], fsplitText);
                                    iInterCharList = DeviceToolkit.SplitToInts(strVER[2], fsplitText);
                                    iCodePageList = DeviceToolkit.SplitToInts(strVER[3], fsplitText);
                                    iCommandModeList = DeviceToolkit.SplitToInts(strVER[4], fsplitText);
                                    break;
                                // Records with unknown keys are ignored.
                                default:
                                    break;
                            }
                        }
                    }
                    else
                        groupBox4.Visible = false;
                }
                // The list section needs at least six fields. Each combo box is cleared before it
                // is refilled, and the split arrays are kept in the s…List fields.
                if (CBtext.Length > 0)     //讀取下拉式選單的內容
                {
                    string[] setValue = CBtext.Split(splitText, StringSplitOptions.RemoveEmptyEntries);

                    CB_Basic01.Items.Clear();
                    CB_Basic02.Items.Clear();
                    CB_Basic03.Items.Clear();
                    CB_Basic04.Items.Clear();
                    CB_Basic05.Items.Clear();
                    CB_Basic06.Items.Clear();
                    sBaudRateList = null;
                    sBaudRateList = setValue[0].Split(fsplitText, StringSplitOptions.RemoveEmptyEntries);
                    sScreenModeList = null;
                    sScreenModeList = setValue[1].Split(fsplitText, StringSplitOptions.RemoveEmptyEntries);
                    sInterCharList = null;
                    sInterCharList = setValue[2].Split(fsplitText, StringSplitOptions.RemoveEmptyEntries);
                    sCodePageList = null;
                    sCodePageList = setValue[3].Split(fsplitText, StringSplitOptions.RemoveEmptyEntries);
                    sCommandModeList = null;
                    sCommandModeList = setValue[4].Split(fsplitText, StringSplitOptions.RemoveEmptyEntries);
                    sStandbyMode = null;
                    sStandbyMode = setValue[5].Split(fsplitText, StringSplitOptions.RemoveEmptyEntries);
                    CB_Basic01.Items.AddRange(sBaudRateList);
                    CB_Basic02.Items.AddRange(sScreenModeList);
                    CB_Basic03.Items.AddRange(sInterCharList);
                    CB_Basic04.Items.AddRange(sCodePageList);
                    CB_Basic05.Items.AddRange(sCommandModeList);
                    CB_Basic06.Items.AddRange(sStandbyMode);
                }
                // Doubled quotes split the values section into the numeric part followed by the
                // message texts.
                string[] msgSplitText = { "\"\"" };
                tmp = oSet.Split(msgSplitText, StringSplitOptions.RemoveEmptyEntries);
                // Positions in the comma list: 0 firmware type, 1 model, 2 to 7 the selected
                // indices of CB_Basic01 to CB_Basic06, 8 and 9 the scroll flags, and 10 the
                // CB_Basic07 index, which is read only while that box is visible.
                tmpSET = tmp[0].Split(',');

                Firmware_type = Convert.ToInt32(tmpSET[0]);
                ChangeModel(tmpSET[1]);
                CB_Basic01.SelectedIndex = Convert.ToInt32(tmpSET[2]);
                CB_Basic02.SelectedIndex = Convert.ToInt32(tmpSET[3]);
                CB_Basic03.SelectedIndex = Convert.ToInt32(tmpSET[4]);
                CB_Basic04.SelectedIndex = Convert.ToInt32(tmpSET[5]);
                CB_Basic05.SelectedIndex = Convert.ToInt32(tmpSET[6]);
                CB_Basic06.SelectedIndex = Convert.ToInt32(tmpSET[7]);
                if (CB_Basic07.Visible)
                    CB_Basic07.SelectedIndex = Convert.ToInt32(tmpSET[10]);
                // Firmware types 7, 8 and 12 skip the message lines. All other types need two
                // message segments after the numbers, or the index lookup throws and the method
                // returns false.
                if (Firmware_type == 7 || Firmware_type == 8 || Firmware_type == 12)
                {
                    //無需設定TimeScriolTime
                }
                else
                    SetMessage(tmpSET[8] == "1", tmpSET[9] == "1", tmp[1], tmp[2]);
            }
            catch
            {
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetMessage(bool Scroll1, bool Scroll2, string M1, string M2)
        {
            Scroll_CK1.Checked = Scroll_CK2.Checked = true;
            TX_Msg01.Text = TX_Msg02.Text = string.Empty;
            Msg01_Leave(null, null);
            Msg02_Leave(null, null);
            MsgL1[0].Text = "00".PadRight(160, '0');
            MsgL2[0].Text = "00".PadRight(160, '0');
            TX_Msg01.Text = M1;
            TX_Msg02.Text = M2;
            Msg01_Leave(null, null);
            Msg02_Leave(null, null);
            Scroll_CK1.Checked = Scroll1;
            Scroll_CK2.Checked = Scroll2;
        }

        /// <summary>
        /// Copies the four-line flags and texts straight into their controls, with no hex encoding.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetMessage(bool Scroll1, bool Scroll2, bool Scroll3, bool Scroll4, string M1, string M2, string M3, string M4)
        {
            Scroll4_CK1.Checked = Scroll1;
            Scroll4_CK2.Checked = Scroll2;
            Scroll4_CK3.Checked = Scroll3;
            Scroll4_CK4.Checked = Scroll4;
            TX_Msg4_01.Text = M1;
            TX_Msg4_02.Text = M2;
            TX_Msg4_03.Text = M3;
            TX_Msg4_04.Text = M4;
        }

        /// <summary>
        /// The port name is the text before the first space in COMselect_CB, so "COM3 USB Serial"
        /// gives "COM3"; text with no space makes Substring throw. The toolkit fills the six FW_BS
        /// entries and may move the baud selection through oldBRsel, and FW_BS[5] supplies the
        /// firmware number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int CKBuad_Firmware(bool bShow = true)
        {
            string portName = COMselect_CB.Text.Substring(0, COMselect_CB.Text.IndexOf(' '));
            string[] FW_BS = { "", "", "", "", "", "" };
            TextBox[] _TXT = { textBox01, textBox02, textBox03, textBox04, textBox05, textBox06, textBox07, textBox08 };

            int oldBRsel = Baudselect_CB.SelectedIndex;
            Firmware_type = DeviceToolkit.CKBuad_Firmware(portName, sADBaudList, ref oldBRsel, ref FW_BS);
            Baudselect_CB.SelectedIndex = oldBRsel;
            Firmware_type_Number = DeviceToolkit.ToInt(FW_BS[5]);

            // With bShow set, the six probe results go into the first six of the eight text boxes.
            // Otherwise badvError is set when the identity string is neither of the two accepted
            // strings or neither model check recognises FW_BS[4].
            if (bShow)
            {
                for (int i = 0; i < FW_BS.Length; i++)
                {
                    _TXT[i].Text = string.Empty;
                    _TXT[i].Text = FW_BS[i];
                }
            }
            else
            {
                badvError = false;
                if ((FW_BS[0] != "2 Caldalio Dot matrix --XON/XOFF--" && FW_BS[0] != "0 Caldalio Dot matrix --XON/XOFF--") || (DeviceToolkit.CheckDeviceModel(FW_BS[4]) == "" && DeviceToolkit.ReCheckDeviceModel(FW_BS[4]) == ""))
                    badvError = true;
            }
            // The model comes from FW_BS[3] when it names a "SeriesEx" device. When the probe
            // reports type 0, the model comes from FW_BS[4] and the type is remapped by model
            // name: VP550B to 9, CD-2000B to 10, VP800B to 11 and VP-550MW to 13.
            if (FW_BS[3].Contains("SeriesEx"))
            {
                ChangeModel(FW_BS[3]);
            }
            else if (Firmware_type == 0)
            {
                ChangeModel(FW_BS[4]);
                if (Model_CB.SelectedItem.ToString() == "VP550B")
                {
                    Firmware_type = 9;
                }
                else if (Model_CB.SelectedItem.ToString() == "CD-2000B")
                {
                    Firmware_type = 10;
                }
                else if (Model_CB.SelectedItem.ToString() == "VP800B")
                {
                    Firmware_type = 11;
                }
                else if (Model_CB.SelectedItem.ToString() == "VP-550MW")
                {
                    Firmware_type = 13;
                }
            }
            return Firmware_type;
        }

        /// <summary>
        /// Acts only while GB18030 is the chosen code page. acp is taken from the country name,
        /// then from a number in the country text, and then defaults to 437. Model "850" with a
        /// non-zero firmware type forces 437, and GetEncoding serves as a check, because a code
        /// page it rejects throws and falls back to 437.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void comboBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CB_Basic04.Text == "GB18030" && CB_Basic04.SelectedIndex > -1)
            {
                try
                {
                    acp = DeviceToolkit.Country2Acp(CB_Basic03.Text);
                    if (acp == 0) acp = DeviceToolkit.ToInt(CB_Basic03.Text);
                    if (acp == 0) acp = 437;
                    if (Model_CB.SelectedItem.ToString() == "850" && Firmware_type > 0) acp = 437;
                    Encoding ec = Encoding.GetEncoding(acp);
                }
                catch { acp = 437; }      //CP437
                Acp_TB.Text = acp.ToString();
            }
        }

        /// <summary>
        /// acp comes from the code-page text, with "Shift JIS JISX0213" mapped to 932. For GBK or
        /// Shift JIS the country list jumps to an entry containing "chinese", for cp1250 to
        /// "bulgaria" and for cp1253 to "greece". The loops do not break, so the last match wins.
        /// If the text yields no number, acp falls back to the country text as a number, then to
        /// Country2Acp, then to 437, which is the reverse of the order in
        /// comboBox3_SelectedIndexChanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void comboBox4_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CB_Basic04.SelectedIndex > -1)
            {
                try
                {
                    if (CB_Basic04.Text.ToLower().Contains("shift jis jisx0213")) acp = 932;
                    else acp = DeviceToolkit.ToInt(CB_Basic04.Text);

                    int oldNum = CB_Basic03.SelectedIndex;
                    if (CB_Basic04.Text.ToLower().Contains("gbk") || CB_Basic04.Text.ToLower().Contains("shift jis jisx0213"))
                    {
                        for (int i = 0; i < CB_Basic03.Items.Count; i++)
                        {
                            if (CB_Basic03.Items[i].ToString().ToLower().Contains("chinese"))
                            {
                                CB_Basic03.SelectedIndex = i;
                            }
                        }
                    }
                    else if (CB_Basic04.Text.ToLower().Contains("cp1250"))
                    {
                        for (int i = 0; i < CB_Basic03.Items.Count; i++)
                        {
                            if (CB_Basic03.Items[i].ToString().ToLower().Contains("bulgaria"))
                            {
                                CB_Basic03.SelectedIndex = i;
                            }
                        }
                    }
                    else if (CB_Basic04.Text.ToLower().Contains("cp1253"))
                    {
                        for (int i = 0; i < CB_Basic03.Items.Count; i++)
                        {
                            if (CB_Basic03.Items[i].ToString().ToLower().Contains("greece"))
                            {
                                CB_Basic03.SelectedIndex = i;
                            }
                        }
                    }

                    if (acp == 0) acp = DeviceToolkit.ToInt(CB_Basic03.Text);
                    if (acp == 0) acp = DeviceToolkit.Country2Acp(CB_Basic03.Text);
                    if (acp == 0) acp = 437;        //CP437 = 437
                    Encoding ec = Encoding.GetEncoding(acp);
                }
                catch { acp = 437; }
                Acp_TB.Text = acp.ToString();
            }
        }

        /// <summary>
        /// A first cell holding "$1uFF" toggles RDmode, and text containing "FW:" sets
        /// Firmware_type from its number before the normal cell handling runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MsgL1_TextChanged(object sender, EventArgs e)
        {
            if (MsgL1[0].Text == "$1uFF")
                RDmode = !RDmode;
            else if (MsgL1[0].Text.Contains("FW:"))
                Firmware_type = DeviceToolkit.ToInt(MsgL1[0].Text);
            int num = 0;
            for (num = 0; num < MsgL1.Length; num++)
            {
                if (sender.Equals(MsgL1[num]))
                {
                    Text_Change(MsgL1, num);
                    break;
                }
            }
            // While paste is non-zero, this event is one of the nested changes caused by
            // Text_Change, so it only counts down. Once the count reaches zero, the cell move
            // places ahead gets focus with the caret at its end, and a full cell there rebuilds
            // TX_Msg01 from the hex.
            if (paste != 0)
            {
                paste--;
            }
            else if ((num + move) < MsgL1.Length)
            {
                if (MsgL1[num + move].Text.Length == iMsgL)
                {
                    TX_Msg01.Text = Hex2String(MsgL1, false);
                }
                MsgL1[num + move].Focus();
                MsgL1[num + move].Select(MsgL1[num + move].Text.Length, 0);
                move = 0;
            }
        }

        /// <summary>
        /// Works like MsgL1_TextChanged without the special first-cell codes, and decodes with the
        /// current scroll setting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MsgL2_TextChanged(object sender, EventArgs e)
        {
            int num = 0;
            for (num = 0; num < MsgL2.Length; num++)
            {
                if (sender.Equals(MsgL2[num]))
                {
                    Text_Change(MsgL2, num);
                    break;
                }
            }
            if (paste != 0)
            {
                paste--;
            }
            else if ((num + move) < MsgL2.Length)
            {
                if (MsgL2[num + move].Text.Length == iMsgL)
                {
                    TX_Msg02.Text = Hex2String(MsgL2, Scroll_CK2.Checked);
                }
                MsgL2[num + move].Focus();
                MsgL2[num + move].Select(MsgL2[num + move].Text.Length, 0);
                move = 0;
            }
        }

        /// <summary>
        /// Removes the padding spaces that the Leave encoders add, so editing starts at the real
        /// end of the text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Msg_Enter(object sender, EventArgs e)
        {
            ((TextBox)sender).Text = ((TextBox)sender).Text.TrimEnd(' ');
        }

        /// <summary>
        /// reMsg1 holds the last encoded text, so the text is re-encoded only when it changes. With
        /// two hex digits per cell, the code page acp gives one byte per character; otherwise
        /// big-endian UTF-16 gives four digits per character. Example: "AB" with acp 437 becomes
        /// "4142" followed by eighteen "20", 40 digits in all. Text longer than 20 characters is
        /// padded but not cut.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Msg01_Leave(object sender, EventArgs e)
        {
            if (reMsg1 != TX_Msg01.Text)
            {
                reMsg1 = TX_Msg01.Text;
                Encoding ec = (iMsgL == 2 ? Encoding.GetEncoding(acp) : Encoding.BigEndianUnicode);
                MsgL1[0].Text = BitConverter.ToString(ec.GetBytes(TX_Msg01.Text.PadRight(20))).Replace("-", "");
            }
        }

        /// <summary>
        /// The line is padded and cut to 40 characters while scrolling and to 20 otherwise.
        /// Example: "Hi" in UTF-16 without scrolling gives "00480069" plus eighteen "0020", 80
        /// digits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Msg02_Leave(object sender, EventArgs e)
        {
            if (reMsg2 != TX_Msg02.Text)
            {
                reMsg2 = TX_Msg02.Text;
                int iLen = (Scroll_CK2.Checked ? 20 * 2 : 20);
                Encoding ec = iMsgL == 2 ? Encoding.GetEncoding(acp) : Encoding.BigEndianUnicode;
                MsgL2[0].Text = BitConverter.ToString(ec.GetBytes(TX_Msg02.Text.PadRight(iLen).Substring(0, iLen))).Replace("-", "");
            }
        }

        /// <summary>
        /// Cells from index 20 on hold the second half of the 40-character scrolling line, so they
        /// are visible only while scrolling is on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Scroll_CK2_CheckedChanged(object sender, EventArgs e)
        {
            for (int msg2num = 20; msg2num < MsgL2.Length; msg2num++)
                MsgL2[msg2num].Visible = Scroll_CK2.Checked;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Msg_MouseDown(object sender, MouseEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        /// <summary>
        /// When a cell holds more than iMsgL characters, it keeps its first iMsgL characters if
        /// they are all hex digits, or resets to zeros, and the rest is pushed into the next cell,
        /// which repeats the process through its own TextChanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Text_Change(TextBox[] Msg, int num)
        {
            if (Msg[num].Text.Length > iMsgL)
            {
                // paste is set only at the start of a cascade and counts the nested TextChanged
                // events still expected. move is how many cells ahead focus lands. Example with
                // iMsgL 2 and six digits: 6/2*2-2 gives paste 4 and move 2. The count is capped at
                // Msg.Length*2-1.
                if (paste == 0)
                {
                    paste = Msg[num].Text.Length / iMsgL * 2 - (Msg[num].Text.Length % iMsgL == 0 ? 2 : 0);
                    paste = paste > Msg.Length * 2 - 1 ? Msg.Length * 2 - 1 : paste;
                    move = paste / 2;
                }
                bool alldigit = true;
                for (int i = 0; i < iMsgL; i++)  //檢查是否為 0~9A~F
                {
                    // Only the first iMsgL characters are checked. The length test above
                    // guarantees they exist.
                    if (!Uri.IsHexDigit(Msg[num].Text[i])) alldigit = false;
                }
                if (iMsgL == 4)
                {
                    string Msgnext = Msg[num].Text;
                    if (alldigit) Msg[num].Text = Msgnext.Substring(0, 4);
                    else Msg[num].Text = "0000";
                    if (num + 1 < Msg.Length)
                    {
                        string _Msg = Msgnext.Substring(4, Msgnext.Length - 4);
                        // Assigning text identical to the current text raises no TextChanged, so
                        // one expected event is removed from the count instead.
                        if (Msg[num + 1].Text == _Msg)
                            paste--;
                        else
                            Msg[num + 1].Text = _Msg;
                    }
                    else
                    {
                        // In the last cell the overflow is dropped and both counters reset, so
                        // later edits are handled normally.
                        paste = 0;
                        move = 0;
                    }
                }
                else if (iMsgL == 2)
                {
                    // Same split as the four-digit case, with two hex digits per cell and "00" as
                    // the reset value.
                    string Msgnext = Msg[num].Text;
                    Msg[num].Text = (alldigit ? Msgnext.Substring(0, 2) : "00");
                    if ((num + 1) < Msg.Length)
                    {
                        string _Msg = Msgnext.Substring(2, Msgnext.Length - 2);
                        if (Msg[num + 1].Text == _Msg)
                            paste--;
                        else
                            Msg[num + 1].Text = _Msg;
                    }
                    else
                    {
                        paste = 0;
                        move = 0;
                    }
                }
            }
        }
        #endregion OLED_V4.22- Function
    }
}
