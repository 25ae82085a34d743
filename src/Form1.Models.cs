/*
 * Reads option lists from a display device over a serial link, fills the settings combo boxes with
 * them, and switches the form's layout and defaults to match the chosen display model. CBsetting
 * sends one list command and splits the reply into entries. It filters those entries for some
 * firmware types, stores them in one of the per-list fields chosen by the command's fourth byte,
 * and selects the entry whose code matches the device's current value.
 * Model_CB_SelectedIndexChanged passes each model's layout flags to Model_Def and rebuilds both
 * messages when the message length changes. SetDef_Bt_Click first reads the device through
 * Get_Bt_Click, then picks default entries from the stored lists by text matching. SetDef builds
 * model- and firmware-dependent texts and either hands them to test2set or parses them into
 * SetMessage arguments.
 */
using System;
using System.Windows.Forms;
using System.Management;
using System.Runtime.InteropServices;
using System.Media;
using System.Collections.Generic;
using System.Drawing;

namespace VFD_Setup
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Returns the device code of each item now in CB, in box order, or null when the port is
        /// closed or fewer than two bytes came back. stop is passed on to TransferComplete, and spr
        /// is the entry separator used alongside "\0". The method also overwrites one stored list
        /// field, which SetDef_Bt_Click later reads.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int[] CBsetting(CSerial serial, byte[] CMD_S, ComboBox CB, byte stop = 0, string spr = "\r\n")
        {
            // A closed port returns before anything is sent, leaving the box as it was.
            if (!serial.IsOpen) return null;

            // Clearing first keeps leftovers from an earlier command out of this reply.
            serial.ClearComPortBuff();
            serial.SendData(CMD_S);

            serial.CheckComPortBuffSize(3, 600);

            byte[] re = serial.TransferComplete(stop);

            // Zero or one byte counts as no answer; the code below reads re[0] and, with several
            // entries, re[1].
            if (re.Length < 2) return null;

            // Entries are split on both NUL characters and spr, and RemoveEmptyEntries drops the
            // empty pieces between adjacent separators.
            string[] sp_result = { "\0", spr };

            string all_result = DeviceToolkit.ReadByte2Str(re);
            if (!RDmode)
            {
                // Outside RDmode, the UP712 and U721 copy-mode status texts are cut out of the
                // reply so they do not become list entries.
                all_result = all_result.Replace(serCM.Itm.UP712.CopyModeOK, "").Replace(serCM.Itm.UP712.CopyModeFAIL, "");
                all_result = all_result.Replace(serCM.Itm.U721.CopyModeOK, "");
            }
            string[] result = all_result.Split(sp_result, StringSplitOptions.RemoveEmptyEntries);
            // Every entry of the reply, kept because the filters below may show only some.
            string[] sp_all = result;

            // Clearing the items also clears the selection, which is what the check before the
            // final fallback relies on.
            CB.Items.Clear();
            int[] CBdt;
            int re0;

            #region //---序列傳輸率後面有版號資訊
            // On firmware types 9 and 10, entries with an underscore are kept out of the box, but
            // result is not rebuilt, so the stored list still contains them.
            if (Firmware_type == 9 || Firmware_type == 10)
            {
                foreach (string tp in result)
                {
                    if (!tp.Contains("_"))
                    {
                        CB.Items.Add(tp);
                    }
                }
            }
            else if (Firmware_type == 12)
            {
                // This compares array references, so the branch runs only when the caller passed
                // the CMD.GetCodePagelist array itself, not an equal copy.
                if (CMD_S == CMD.GetCodePagelist)
                {
                    foreach (string tp in result)
                    {
                        // On this firmware only code pages whose text contains BIG5, 949 or 912
                        // are offered.
                        if (tp.Contains("BIG5") || tp.Contains("949") || tp.Contains("912"))
                        {
                            CB.Items.Add(tp);
                        }
                    }

                    // On firmware type 12 the first reply byte maps straight to the code page
                    // index: 244 selects 2, 1 selects 1, and anything else selects 0, as far as
                    // the box holds that many items.
                    if (re[0] == 244 && CB.Items.Count > 2) CB.SelectedIndex = 2;
                    else if (re[0] == 01 && CB.Items.Count > 1) CB.SelectedIndex = 1;
                    else if (CB.Items.Count > 0) CB.SelectedIndex = 0;

                }
                else if (CMD_S == CMD.GetInterCharlist)
                {
                    foreach (string tp in result)
                    {
                        // Contains is case-sensitive, so a match needs "16X8" with a capital X and
                        // "16x16" with a small x.
                        if (tp.Contains("16X8") || tp.Contains("16x16"))
                        {
                            CB.Items.Add(tp);
                        }
                    }

                    // A first reply byte of 8 selects the second size, and anything else selects
                    // the first; the code matching further down may still change this.
                    if (re[0] == 08 && CB.Items.Count > 1) CB.SelectedIndex = 1;
                    else if (CB.Items.Count > 0) CB.SelectedIndex = 0;
                }
                else if (CMD_S == CMD.GetCommandModelist)
                {
                    foreach (string tp in result)
                    {
                        // Only FLP1 entries are offered on this firmware.
                        if (tp.Contains("FLP1"))
                        {
                            CB.Items.Add(tp);
                        }
                    }
                }
                else
                {
                    // Other lists on firmware type 12 go into the box unfiltered.
                    CB.Items.AddRange(result);
                }

                // result is rebuilt from the box, so on firmware type 12 the stored list holds
                // what is shown, not the full reply.
                result = new string[CB.Items.Count];
                for (int i = 0; i < CB.Items.Count; i++)
                {
                    result[i] = CB.Items[i].ToString();
                }
            }
            #endregion
            else
            {
                CB.Items.AddRange(result);
            }

            // The fourth command byte names the list, and any value other than 1 to 5 stores
            // nothing. For example, a command whose byte 3 is 0x04 replaces sCodePageList.
            switch (CMD_S[3])
            {
                case (0x01): sBaudRateList = null; sBaudRateList = result; break;
                case (0x02): sScreenModeList = null; sScreenModeList = result; break;
                case (0x03): sInterCharList = null; sInterCharList = result; break;
                case (0x04): sCodePageList = null; sCodePageList = result; break;
                case (0x05): sCommandModeList = null; sCommandModeList = result; break;
            }

            // The first entry's code is re[1] when there are several entries and re[0] when there
            // is only one. re[0] is also kept in re0 as the value the selection is matched
            // against.
            int[] allCode = new int[sp_all.Length];
            if (allCode.Length > 0) allCode[0] = allCode.Length > 1 ? re[1] : re[0];
            re0 = re[0];

            // Each later entry's code is the byte right after a 0x0A. For example, re = {0x02,
            // 0x01, ..., 0x0A, 0x02, ..., 0x0A, 0x03, ...} gives codes {1, 2, 3}, and the current
            // value 0x02 selects index 1. Codes beyond the entry count are ignored, and missing
            // ones stay 0.
            for (int i = 0, j = 1; i < re.Length && j < allCode.Length; i++)
                if (i != 0 && re[i] == 0x0A)
                    allCode[j++] = re[++i];

            // The box holds the entries in reply order, some perhaps left out, so each item takes
            // the code of its own entry. An empty box gives no codes.
            CBdt = new int[CB.Items.Count];
            // j only moves forward through sp_all, skipping entries left out of the box, so item i
            // takes the code of the first equal entry after the previous item's.
            for (int i = 0, j = 0; i < CBdt.Length; i++, j++)
            {
                while (sp_all[j] != CB.Items[i].ToString()) j++;
                CBdt[i] = allCode[j];
            }

            // Only the first item whose code equals re0 is selected.
            for (int i = 0; i < CBdt.Length; i++)
                if (CBdt[i] == re0)
                {
                    CB.SelectedIndex = i;
                    break;
                }

            // When no code matched, the first entry is selected, so the box is left without a
            // selection only when it is empty.
            if (CB.SelectedIndex < 0 && CB.Items.Count > 0)
            {
                CB.SelectedIndex = 0;
            }
            return CBdt;
        }

        /// <summary>
        /// Applies the chosen model's layout through Model_Def and rebuilds both messages when the
        /// message length changed. Unlisted model names get the default settings: length 2, no
        /// reversal, "ISP", no graphic scroll, with text scroll, second message button and standby
        /// shown.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Model_CB_SelectedIndexChanged(Object sender, EventArgs e)
        {
            if (Model_CB.SelectedIndex > -1)
            {
                string ME = Model_CB.SelectedItem.ToString();
                Application.DoEvents();    //將目前已發生的Windows Events處理掉

                // Saved so that the rebuild below runs only when Model_Def actually changes iMsgL.
                int oldMsgL = this.iMsgL;
                switch (ME)
                {
                    case "1602CP":
                        Model_Def(2, false, "ISP", false, false, false);
                        break;
                    case "U602":
                        Model_Def(2, false, "ISP", false, false, false, false, false);
                        break;
                    case "UP712(.RxS)":
                        // For the two UP712 variants, reversal depends on firmware: .RxS is
                        // reversed unless Firmware_type is 4, and .CxS unless it is 5.
                        Model_Def(4, (Firmware_type != 4), "DWLD", true, false, false);
                        break;
                    case "UP712(.CxS)":
                        Model_Def(4, (Firmware_type != 5), "DWLD", true, true, true);
                        break;
                    case "UP812":
                        Model_Def(4, true, "DWLD", false, false, false);
                        break;
                    case "UM6G":
                        Model_Def(2, false, "ISP", false, false, false, false, false);
                        break;
                    case "140x32":
                        Model_Def(4, false, "ISP", true, true, true);
                        break;
                    case "1602CP2":
                        Model_Def(4, false, "ISP", false, false, true, false, false);
                        break;
                    case "UCM70":
                        Model_Def(4, false, "ISP", false, false, false, false, false);
                        break;
                    case "IWT840":
                        Model_Def(2, true, "ISP", false, false, true, true, false);
                        break;
                    case "LM730":
                        Model_Def(2, true, "DWLD", false, false, false, true, false);
                        break;
                    case "U721":
                        Model_Def(4, false, "ISP", true, true, true, false, true);
                        break;
                    default:
                        Model_Def(2, false, "ISP", false, false, true, true, true);
                        break;
                }

                if (iMsgL != oldMsgL)
                {
                    // The texts are saved, cleared and sent through the Leave handlers, the first
                    // line of each message is reset to 160 zeros, and then the saved texts are
                    // restored and sent through again at the new length.
                    string TX01bak = TX_Msg01.Text;
                    string TX02bak = TX_Msg02.Text;

                    TX_Msg01.Text = TX_Msg02.Text = string.Empty;

                    Msg01_Leave(null, null);
                    Msg02_Leave(null, null);

                    MsgL1[0].Text = "0".PadRight(160, '0');
                    MsgL2[0].Text = "0".PadRight(160, '0');

                    TX_Msg01.Text = TX01bak;
                    TX_Msg02.Text = TX02bak;

                    Msg01_Leave(null, null);
                    Msg02_Leave(null, null);
                }
            }
        }

        /// <summary>
        /// Stores the message length and reverse flag, labels Bt_ISP, and shows or hides controls
        /// for the model. DownCW_Bt moves into GB_LM730 with the LM730 handler for LM730, and into
        /// groupBox2 with its usual handler otherwise. The box holding it is shown only when BtText
        /// is not "ISP". Reads Model_CB.SelectedItem, so a model must be selected, as the change
        /// handler checks.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Model_Def(int Msg_Len = 2, bool breverse = false, string BtText = "ISP", bool bGraphic = false, bool bGraphicScroll = false, bool bTextScroll = true, bool bMsg2 = true, bool bStandby = true)
        {
            iMsgL = Msg_Len;
            brev = breverse;
            Bt_ISP.Text = BtText;

            groupBox2.Visible = false;
            GB_LM730.Visible = false;
            // Both handlers are removed before one is added back, so repeated model changes leave
            // only one of the two attached, once. Removing a handler that is not attached does
            // nothing.
            DownCW_Bt.Click -= DownCW_Bt_Click;
            DownCW_Bt.Click -= DownLM730CP_Bt_Click;
            if (Model_CB.SelectedItem.ToString() == "LM730")
            {
                DownCW_Bt.Location = new Point(360, 80);
                DownCW_Bt.Click += DownLM730CP_Bt_Click;
                // Adding the button to a group box takes it out of its previous parent, which is
                // why Location is given relative to each box.
                GB_LM730.Controls.Add(DownCW_Bt);
                GB_LM730.Visible = BtText != "ISP";
            }
            else
            {
                DownCW_Bt.Location = new Point(73, 20);
                DownCW_Bt.Click += DownCW_Bt_Click;
                groupBox2.Controls.Add(DownCW_Bt);
                groupBox2.Visible = BtText != "ISP";
            }


            CK_IScroll02.Visible = CB_IScroll02.Visible = CK_IScroll01.Visible = CB_IScroll01.Visible = bGraphicScroll;
            // A single value sets both scroll boxes visible and checks Scroll_CK2; Scroll_CK1's
            // checked state is left as it is.
            Scroll_CK2.Visible = Scroll_CK1.Visible = Scroll_CK2.Checked = bTextScroll;


            Bt_Msg01.Visible = true;
            // The first assignment is overwritten at once: Bt_Msg01 shows when bMsg2 is true and
            // Bt_Msg02 when it is false, so exactly one of them is visible.
            Bt_Msg02.Visible = !(Bt_Msg01.Visible = bMsg2);



            LB_Basic06.Visible = CB_Basic06.Visible = bStandby;

        }

        /// <summary>
        /// Reads the current settings from the device, then for each of the six lists selects the
        /// first entry containing a default text, trying four candidate tables in order. It then
        /// shows a model-specific message. Controls stay disabled during the work and are
        /// re-enabled in finally, even if a step throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetDef_Bt_Click(object sender, EventArgs e)
        {
            AllEnabled(false);

            try
            {
                Get_Bt_Click(null, null);

                // Lists and boxes pair by position, so an index found in list i becomes the
                // SelectedIndex of CBs[i]. A null list leaves its box unchanged.
                string[][] answerIDX = new string[][] { sBaudRateList, sScreenModeList, sInterCharList, sCodePageList, sCommandModeList, sStandbyMode };
                ComboBox[] CBs = new ComboBox[] { CB_Basic01, CB_Basic02, CB_Basic03, CB_Basic04, CB_Basic05, CB_Basic06 };

                //index0 4800-115200 index1 ANSI-Japan index2 16x8-16x16 index3 BIG5-Big5+ index4 FLP1-FLP4 index5 無待機-五分待機
                string[] defIdx = new string[] { "9600", "GERMAN", "16X8", "BIG5", "FLP1", "休眠" };
                // Fallback tables are tried in order when the default text is not found. Column i
                // of each table belongs to list i, so for the character size list "16X8", "BIG5",
                // "FLP1+" and "FLP4" are tried in turn.
                string[] UP_EngIdx = new string[] { "9600", "GERMAN", "BIG5", "16X8", "FLP2", "休眠" };
                string[] F_P_EngIdx = new string[] { "9600", "GERMAN", "FLP1+", "BIG5", "FLP2", "休眠" };
                string[] UM6G_EngIdx = new string[] { "9600", "GERMAN", "FLP4", "BIG5", "FLP1", "休眠" };
                bool[] haveIDX = new bool[CBs.Length];

                CK_MsgLogo.Checked = false;

                for (int i = 0; i < CBs.Length; i++)
                {
                    if (answerIDX[i] != null)
                    {
                        int ary_len = answerIDX[i].Length;
                        haveIDX[i] = false;
                        for (int j = 0; j < ary_len; j++)
                        {
                            // Only the entry is upper-cased, so each candidate must already be in
                            // capitals to match.
                            if (answerIDX[i][j].ToUpper().Contains(defIdx[i]))
                            {
                                CBs[i].SelectedIndex = j;
                                haveIDX[i] = true;
                                break;
                            }
                        }

                        if (!haveIDX[i])
                        {
                            for (int j = 0; j < ary_len; j++)
                            {
                                if (answerIDX[i][j].ToUpper().Contains(UP_EngIdx[i]))
                                {
                                    CBs[i].SelectedIndex = j;
                                    haveIDX[i] = true;
                                    break;
                                }
                            }
                        }

                        if (!haveIDX[i])
                        {
                            for (int j = 0; j < ary_len; j++)
                            {
                                if (answerIDX[i][j].ToUpper().Contains(F_P_EngIdx[i]))
                                {
                                    CBs[i].SelectedIndex = j;
                                    haveIDX[i] = true;
                                    break;
                                }
                            }
                        }

                        if (!haveIDX[i])
                        {
                            for (int j = 0; j < ary_len; j++)
                            {
                                if (answerIDX[i][j].ToUpper().Contains(UM6G_EngIdx[i]))
                                {
                                    CBs[i].SelectedIndex = j;
                                    haveIDX[i] = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                string ME = Model_CB.SelectedItem.ToString();

                if (ME == "UM6G")
                    SetMessage(false, false, false, false, "★按\"下載初始CGROM\"鍵", "完成後重新啟動客戶顯示器", "並檢查客戶顯示器通訊設定與主機相同", "");
                else if (ME == "UCM70")
                {
                    // For UCM70 the code page box is set to its third entry, whatever the matching
                    // above chose.
                    CB_Basic04.SelectedIndex = 2;
                    SetMessage(false, false, false, false, "四線式UCM70 CM507伺服器 需升級", "到v5.35以後的版本才能使用", "而升級可連絡原廠客服中心", "");
                }
                else if (ME == "1602CP")
                    SetMessage(false, false, "背光光源 製造日前兩碼*100", "當日之五位數流水號");
                else if (ME == "UP712(.RxS)")
                    SetMessage(false, false, "接收燈 流水號4位(表版)", "面貼右側-流水號5位");
                else if (ME == "UP812" || ME == "LM730")
                {
                    SetMessage(false, false, "接收燈 流水號4位(表版)", "面貼右側-流水號5位");
                    // For UP812 and LM730 the sixth and seventh boxes go back to their first
                    // entries, when they have any.
                    if (CB_Basic06.Items.Count > 0) CB_Basic06.SelectedIndex = 0;
                    if (CB_Basic07.Items.Count > 0) CB_Basic07.SelectedIndex = 0;
                }
                else if (ME == "U721")
                    SetMessage(false, true, true, true, "四線式U721 CM507伺服器 需升級", "到v5.25以後的版本才能使用", "而升級可連絡原廠客服中心", "到v5.25以後的版本才能使用");
                else
                    SetMessage(true, true, "流水號,年月週,customer備用", "當日之五位數流水號");

            }
            finally
            {
                AllEnabled(true);
            }
        }

        /// <summary>
        /// Pads every message line to iMsgL with leading zeros and builds a command text and a
        /// message text from the selected model and Firmware_type. With type 0 it passes both texts
        /// to test2set; any other type parses the message text into SetMessage arguments.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetDef(int type = 0)
        {
            string test = string.Empty;
            string mess = string.Empty;
            reMsg1 = reMsg2 = string.Empty;

            string ME = Model_CB.SelectedItem.ToString();

            // PadLeft only lengthens, so lines already iMsgL long are kept; for example, "7" with
            // iMsgL 4 becomes "0007".
            for (int i = 0; i < MsgL1.Length; i++) MsgL1[i].Text = MsgL1[i].Text.PadLeft(iMsgL, '0');
            for (int i = 0; i < MsgL2.Length; i++) MsgL2[i].Text = MsgL2[i].Text.PadLeft(iMsgL, '0');

            string head0 = "";
            string head1 = "";
            string head2 = "";

            if (ME == "1602CP")
            {
                if (Firmware_type == 0) test = test + head0 + ""; else test = test + head0 + "";
                mess = "";
            }
            else if (ME == "UP712(.RxS)" || ME == "UP812")
            {
                if (Firmware_type == 0)
                {
                    test = test + head1 + "";
                    mess = ME + "";
                }
                else
                {
                    test = test + head1 + "";
                    mess = ME + "";
                }
            }
            else if (ME == "UP712(.CxS)")
            {
                if (Firmware_type == 0) test = test + head1 + ""; else test = test + head1 + "";
                mess = "";
            }
            else if (ME != "U602")
            {
                if (ME == "UM6G")
                {
                    test = test + head2 + "";
                    mess = "";
                }
                else if (ME == "UCM70")
                {
                    test = test + head2 + "";
                    mess = "";
                }
                else
                {
                    if (Firmware_type == 0)
                    {
                        test = test + head0 + "";
                        // On this branch for firmware type 0, textBox06 is read as a number and
                        // compared with 160070 to choose what is appended.
                        int ver = DeviceToolkit.ToInt(textBox06.Text);
                        if (ver < 160070) test += ""; else test += "";
                        test += "";
                    }
                    else if (Firmware_type == 2) test = test + head0 + "";
                    else if (Firmware_type == 3) test = test + head0 + "";
                    else if (textBox06.Text == "" && Firmware_type == 1) test = test + head0 + "";
                    else test = test + head0 + "";
                    mess = ME + "";
                }
            }

            // The firmware type is put in front of the message text.
            mess = Firmware_type.ToString() + "" + mess;

            if (Firmware_type == 0) test += "";

            if (Firmware_type == 4) test += ""; else test += "";

            if (type == 0) test2set(mess, test);
            else
            {
                // The message text is read as "\0"-separated parts. The first part is
                // comma-separated, and its items 8 and 9 are compared with "48" for SetMessage's
                // two flags; parts 1 and 2 become its two texts.
                string[] sp = { "\0" };
                string[] msgs = mess.Split(sp, StringSplitOptions.RemoveEmptyEntries);
                string[] items = msgs[0].Split(new char[] { ',' });
                SetMessage(items[8] == "48", items[9] == "48", msgs[1], msgs[2]);
            }
        }

        /// <summary>
        /// Every change to textBox05 calls ChangeModel with the new text.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void textBox5_TextChanged(object sender, EventArgs e)
        {
            ChangeModel(textBox05.Text);
        }

    }

}
