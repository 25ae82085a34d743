/*
 * Reads a display device's current configuration over a serial port and loads it into the setup
 * form when the read button is clicked. CKBuad_Firmware has to succeed first; the handler then
 * opens a CSerial port, sends one preparatory command and branches on Firmware_type. Each branch
 * sends its own queries and decodes the replies by fixed byte offsets into text boxes, combo
 * boxes, check boxes and shared fields such as iBaudRateList, iCodePageList and brev. After the
 * branch, shared code sets the firmware label and the visibility of graphic-related controls from
 * the selected model and firmware number. Any exception is reported as a reply error and sets
 * bError, and the finally block closes the port and re-enables the form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Management;
using System.Drawing.Drawing2D;

namespace VFD_Setup
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Click handler for the read button. It detects the device, opens the selected port at the
        /// chosen baud rate and fills the form from the branch that matches Firmware_type. Controls
        /// are disabled for the whole read and re-enabled in finally. This also happens on the
        /// early "No Device!!" return, because a return inside try still runs the finally block.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Get_Bt_Click(object sender, EventArgs e)
        {
            // Indexes 0 to 7 line up with bCmdRead, so in the loops below textBox[i] receives the
            // reply to bCmdRead[i]. Indexes 10 and 11 receive the two message lines for firmware
            // type 0.
            TextBox[] textBox = new TextBox[] { textBox01, textBox02, textBox03, textBox04, textBox05, textBox06, textBox07, textBox08, TX_Msg01, TX_Msg02, MsgL1_01, MsgL2_01 };
            // CB_Basic06 is not in this array and is set directly wherever a standby value is
            // decoded. Index 5 is CB_Basic07, the extra combo that only some firmware types use.
            ComboBox[] CB_Basic = new ComboBox[] { CB_Basic01, CB_Basic02, CB_Basic03, CB_Basic04, CB_Basic05, CB_Basic07 };
            Label[] LB_Basic = new Label[] { LB_Basic01, LB_Basic02, LB_Basic03, LB_Basic04, LB_Basic05, LB_Basic07 };
            // Index 13 is the welcome-message read command; its byte 4 is overwritten with the
            // one-based line number before each message read.
            byte[][] bCmdRead = new byte[][] { CMD.GetVID, CMD.GetPID, CMD.Getdescription, CMD.GetDotMatrixSize, CMD.GetDeviceName, CMD.GetFirmware, CMD.GetManufacture, CMD.GetSerial, CMD.GetBaudRatelist, CMD.GetScreenModelist, CMD.GetInterCharlist, CMD.GetCodePagelist, CMD.GetCommandModelist, CMD.GetWelcomemessage1 };
            CSerial my = new CSerial();           
            try
            {
                // groupBox4 stays hidden unless an advanced-settings reply below turns it on.
                groupBox4.Visible = bDownload = false;
                AllEnabled(false);
                LB_FW.Text = string.Empty;

                // A result of -1 ends the read after the message; the finally block still closes
                // the port object and re-enables the form.
                if (CKBuad_Firmware(true) == -1) { MessageBox.Show("No Device!!"); return; }

                // Only firmware types 9, 10, 11 and 13 use the sixth combo and its label, and
                // their branches fill its items; every other type hides them here.
                if (Firmware_type != 9 && Firmware_type != 10 && Firmware_type != 11 && Firmware_type != 13)
                {
                    CB_Basic[5].Visible = LB_Basic[5].Visible = false;
                }

                // The port name is the combo text up to the first space. Text without a space
                // makes IndexOf return -1, Substring then throws, and the catch reports a reply
                // error.
                string port = COMselect_CB.Text.Substring(0, COMselect_CB.Text.IndexOf(' '));
                my.Open(port, DeviceToolkit.ToInt(Baudselect_CB.Text));
                // Clearing the buffer before the first command keeps leftover bytes from being
                // read as part of the first reply.
                my.ClearComPortBuff();
                // Type 0 receives CMD.Reset. Every other type receives the selected Principle_CB
                // text, padded to at least 40 characters, with each space turned into a NUL
                // character.
                if (Firmware_type == 0) my.SendData(CMD.Reset, false);
                else my.SendData(DeviceToolkit.ToByteArray(Principle_CB.SelectedItem.ToString().PadRight(40).Replace(' ', char.MinValue)), false);
                // The 300 ms pause gives the device time to act on that command before the queries
                // start.
                Thread.Sleep(300);
                if (Firmware_type == 0)
                {
                    // Identity fields are read only when Bt_aSet is visible; otherwise those text
                    // boxes keep their previous contents.
                    if (Bt_aSet.Visible)
                    {
                        // The three listed models answer only the name, manufacturer and serial
                        // queries, and the serial query uses GetSerial_R instead of bCmdRead[7].
                        if (Model_CB.SelectedItem.ToString() == "UD205-FD209-F60A-N30D" ||
                            Model_CB.SelectedItem.ToString() == "FD205" ||
                            Model_CB.SelectedItem.ToString() == "UD205-FDA07")
                        {
                            my.SendData(bCmdRead[4], false);
                            my.CheckComPortBuffSize(1, 500);
                            textBox[4].Text = DeviceToolkit.ReadByte2Str(my.TransferComplete(0, 999), false);

                            my.SendData(bCmdRead[6], false);
                            my.CheckComPortBuffSize(1, 500);
                            textBox[6].Text = DeviceToolkit.ReadByte2Str(my.TransferComplete(0, 999), false);

                            my.SendData(CMD.GetSerial_R, false);
                            my.CheckComPortBuffSize(1, 500);
                            textBox[7].Text = DeviceToolkit.ReadByte2Str(my.TransferComplete(0, 999), false);
                        }
                        else
                        {
                            // For other models, indexes 3 to 7 fill the dot matrix size, name,
                            // firmware, manufacturer and serial boxes, using 1500 instead of 500
                            // in the buffer check.
                            for (int i = 3; i < 8; i++)
                            {
                                my.SendData(bCmdRead[i], false);
                                my.CheckComPortBuffSize(1, 1500);
                                textBox[i].Text = DeviceToolkit.ReadByte2Str(my.TransferComplete(0, 999), false);
                            }
                        }
                    }
                    // All five lists are cleared first. If any CBsetting call below throws, the
                    // lists it has not reached stay null instead of holding values from an earlier
                    // device.
                    iBaudRateList = iScreenModeList = iInterCharList = iCodePageList = iCommandModeList = null;
                    // Each CBsetting call sends one list query, fills the given combo and returns
                    // the numeric list stored in the matching field. The screen-mode call passes 0
                    // and no "USERV1" argument, unlike the others.
                    iBaudRateList = CBsetting(my, CMD.GetBaudRatelist, CB_Basic[0], 11, "USERV1");
                    iScreenModeList = CBsetting(my, CMD.GetScreenModelist, CB_Basic[1], 0);
                    iInterCharList = CBsetting(my, CMD.GetInterCharlist, CB_Basic[2], 11, "USERV1");
                    iCodePageList = CBsetting(my, CMD.GetCodePagelist, CB_Basic[3], 11, "USERV1");
                    iCommandModeList = CBsetting(my, CMD.GetCommandModelist, CB_Basic[4], 11, "USERV1");

                    my.SendData(CMD.GetStandbyMode, false);
                    byte[] iStandby = my.TransferComplete(170, 999);
                    // Standby time is a 16-bit little-endian value in bytes 1 and 2. For reply
                    // bytes 01 2C 01 the value is 0x012C = 300, so 300 / 300 + 1 selects index 2,
                    // and 2700 selects index 10.
                    int ss = iStandby[2] * 0x100 + iStandby[1];
                    // A value of zero, or byte 0 equal to zero, selects index 0, and exactly 60
                    // selects index 1. Values above 2700 leave the current selection unchanged.
                    if (ss == 0 || iStandby[0] == 0) CB_Basic06.SelectedIndex = 0;
                    else if (ss == 60) CB_Basic06.SelectedIndex = 1;
                    else if (ss <= 2700)
                    {
                        // Integer division groups nearby values: anything from 61 to 299 also
                        // lands on index 1, and 600 gives index 3.
                        ss = ss / 300 + 1;
                        CB_Basic06.SelectedIndex = ss;
                    }
                    // The row count is the number before the X in the screen-mode text, so "2x20"
                    // gives 2. Text without an X makes Substring throw into the catch.
                    int iCount = Convert.ToInt32(CB_Basic[1].Text.Substring(0, CB_Basic[1].Text.ToUpper().IndexOf('X')));
                    CheckBox[] _box = new CheckBox[] { Scroll_CK1, Scroll_CK2 };
                    // Only two message lines have controls here, so the loop stops after two rows
                    // whatever the screen mode says.
                    for (int i = 0; i < iCount; i++)
                    {
                        if (i >= 2) break;
                        bCmdRead[13][4] = (byte)(i + 1);
                        
                        my.SendData(bCmdRead[13], false);
                        my.CheckComPortBuffSize(2, 1000);
                        byte[] tm = my.TransferComplete(170, 999);
                        // An empty reply ends the loop and leaves the remaining line boxes
                        // unchanged.
                        if(tm.Length < 1) {
                            break;
                        }
                        // Byte 1 of the reply drives the scroll check box for this line.
                        _box[i].Checked = tm[1] > 0;
                        // The reply becomes a hex string without dashes, so the message can be cut
                        // out by searching for the "8003" pattern.
                        string temp = BitConverter.ToString(tm).Replace("-", "");
                        // The cut length is the position of the last "8003" minus iMsgL when that
                        // pattern is found past position 0. Otherwise it is the whole hex length
                        // minus 6.
                        int temp2 = temp.LastIndexOf("8003") > 0 ? temp.LastIndexOf("8003") - iMsgL : temp.Length - 6;
                        // The text starts just after the first "8003" and is padded with '0' to
                        // iMsgL * 2 hex characters, one pair per byte.
                        string temp3 = temp.Substring(temp.IndexOf("8003") + 4, temp2).PadRight(iMsgL * 2, '0');
                        // When brev is set, the hex text goes through Text2Unicode before display;
                        // otherwise the box shows the hex itself.
                        temp3 = brev ? DeviceToolkit.Text2Unicode(temp3) : temp3;
                        // Line i goes to textBox[10 + i], which is TX_Msg01 or TX_Msg02.
                        textBox[10 + i].Text = temp3;
                    }
                    // Calling the Leave handlers with null arguments runs their processing on the
                    // freshly loaded message text, as if the user had left each box.
                    Msg01_Leave(null, null);
                    Msg02_Leave(null, null);

                    CheckBox[] _boxAdv = new CheckBox[] { CK_SP01, CK_SP02, CK_SP03, CK_SP04, CK_SP05, CK_SP06, CK_SP07, CK_SP08 };
                    // In RDmode a fixed query is sent and its reply carries two bitmask bytes. Bit
                    // i of byte 0 goes to bAdvSet00[i] and its check box; bit i of byte 1 goes to
                    // bAdvSup00[i] and colours the box red when clear.
                    if (RDmode)
                    {
                        my.SendData(DeviceToolkit.ToByteArray("ABF7FF510008000005"), false);
                        byte[] r = my.TransferComplete(0, 999);
                        // Replies of two bytes or fewer leave the options and groupBox4 as they
                        // were.
                        if (r.Length > 2)
                        {
                            if (!groupBox4.Visible) groupBox4.Visible = true;
                            byte[] iBit = { 0x01, 0x02, 0x04, 0x08, 0x10, 0x20, 0x40, 0x80 };
                            for (int i = 0; i < bAdvSet00.Length; i++)
                            {
                                // iBit[i] equals 1 << i, so r[0] = 0x05 checks options 0 and 2.
                                // The loop runs to bAdvSet00.Length, which has to stay within the
                                // eight boxes and masks.
                                bAdvSet00[i] = ((r[0] & iBit[i]) > 0) ? (byte)1 : (byte)0;
                                bAdvSup00[i] = ((r[1] & iBit[i]) > 0) ? (byte)1 : (byte)0;
                                _boxAdv[i].Checked = (bAdvSet00[i] == 1);
                                _boxAdv[i].BackColor = (bAdvSup00[i] == 1) ? SystemColors.Control : Color.Red;
                            }
                        }
                    }
                    else
                    {
                        // Without RDmode every option value is zeroed and its box is unchecked and
                        // disabled.
                        for (int i = 0; i < bAdvSet00.Length; i++)
                        {
                            bAdvSet00[i] = bAdvSup00[i] = 0;
                            _boxAdv[i].Checked = false;
                            _boxAdv[i].Enabled = false;
                        }
                    }
                }
                else if (Firmware_type == 13)
                {
                    // Type 13 resets defaults, then offers two message-command choices in the
                    // sixth combo before a device reply selects one.
                    SetDef(0);

                    CB_Basic[5].Items.Clear();
                    CB_Basic[5].Items.Add("3.[ESC]+[DC1]");
                    CB_Basic[5].Items.Add("4.[ESC]+[DC4]");
                    LB_Basic[5].Text = "Msg Command :";
                    CB_Basic[5].SelectedIndex = 0;
                    CB_Basic[5].Visible = LB_Basic[5].Visible = true;

                    // Type 13 reads its firmware with GetFirmware_R, so index 5 of the command
                    // table is swapped before the identity loop.
                    bCmdRead[5] = CMD.GetFirmware_R;

                    for (int i = 3; i < 8; i++)
                    {
                        my.SendData(bCmdRead[i], false);
                        my.CheckComPortBuffSize(1, 1500);
                        textBox[i].Text = DeviceToolkit.ReadByte2Str(my.TransferComplete(0, 999), false);
                    }

                    iBaudRateList = iScreenModeList = iInterCharList = iCodePageList = iCommandModeList = null;
                    iBaudRateList = CBsetting(my, CMD.GetBaudRatelist, CB_Basic[0], 11, "USERV1");
                    iScreenModeList = CBsetting(my, CMD.GetScreenModelist, CB_Basic[1], 0);
                    iInterCharList = CBsetting(my, CMD.GetInterCharlist, CB_Basic[2], 11, "USERV1");
                    iCodePageList = CBsetting(my, CMD.GetCodePagelist, CB_Basic[3], 11, "USERV1");
                    iCommandModeList = CBsetting(my, CMD.GetCommandModelist, CB_Basic[4], 11, "USERV1");

                    my.SendData(CMD.GetStandbyMode, false);
                    byte[] iStandby = my.TransferComplete(170, 999);
                    int ss = iStandby[2] * 0x100 + iStandby[1];
                    // Standby is decoded as for type 0 but in steps of 60: 120 selects index 2,
                    // 600 selects index 10, and values above 600 leave the selection unchanged.
                    if (ss == 0 || iStandby[0] == 0) CB_Basic06.SelectedIndex = 0;
                    else if (ss == 60) CB_Basic06.SelectedIndex = 1;
                    else if (ss <= 600)
                    {
                        ss = ss / 60;
                        CB_Basic06.SelectedIndex = ss;
                    }
                    my.SendData(CMD.GetMsgType, false);
                    byte[] tm2 = my.TransferComplete(170, 999);
                    // Byte 0 of the message-type reply is used directly as the combo index; an
                    // empty reply keeps index 0.
                    if (tm2.Length != 0) CB_Basic[5].SelectedIndex = tm2[0];

                    // The row count sits between ':' and 'X' in the screen-mode text. For
                    // "1:4x20", iCount is 2, iEnd is 3 and rCount is 4; without a ':' the number
                    // is read from position 0.
                    int iCount = CB_Basic[1].Text.IndexOf(':') + 1;
                    int iEnd = CB_Basic[1].Text.ToUpper().IndexOf('X');
                    int rCount = Convert.ToInt32(CB_Basic[1].Text.Substring(iCount, iEnd - iCount));
                    // bReadMsgSection is the welcome-message command, and byte 4 is set to the
                    // line number on each pass, as for type 0.
                    byte[] bReadMsgSection = CMD.GetWelcomemessage1;
                    CheckBox[] _box = new CheckBox[] { Scroll4_CK1, Scroll4_CK2, Scroll4_CK3, Scroll4_CK4 };
                    TextBox[] _tbox = new TextBox[] { TX_Msg4_01, TX_Msg4_02, TX_Msg4_03, TX_Msg4_04 };
                    // rCount is expected to be at most four, matching the four line check boxes
                    // and text boxes.
                    for (int i = 0; i < rCount; i++)
                    {
                        bReadMsgSection[4] = (byte)(i + 1);
                        my.SendData(bReadMsgSection, false);
                        byte[] tm = my.TransferComplete(0, 999);
                        if (tm.Length < 1) {
                            break;
                        }
                        // The message text is the reply without its first two and last two bytes.
                        // A reply shorter than four bytes gives a negative length and ends in the
                        // catch.
                        byte[] data = new byte[tm.Length - 4];
                        _box[i].Checked = tm[1] > 0 ? true : false;
                        System.Buffer.BlockCopy(tm, 2, data, 0, tm.Length - 4);

                        // Code page 1200 is UTF-16 little-endian, two bytes per character.
                        _tbox[i].Text = Encoding.GetEncoding(1200).GetString(data);
                    }

                    CheckBox[] _boxAdv = new CheckBox[] { CK_SP01, CK_SP02, CK_SP03, CK_SP04, CK_SP05, CK_SP06, CK_SP07, CK_SP08 };
                    // The advanced options are decoded the same way as in the type 0 branch.
                    if (RDmode)
                    {
                        my.SendData(DeviceToolkit.ToByteArray("ABF7FF510008000005"), false);
                        byte[] r = my.TransferComplete(0, 999);
                        if (r.Length > 2)
                        {
                            if (!groupBox4.Visible) groupBox4.Visible = true;
                            byte[] iBit = { 0x01, 0x02, 0x04, 0x08, 0x10, 0x20, 0x40, 0x80 };
                            for (int i = 0; i < bAdvSet00.Length; i++)
                            {
                                bAdvSet00[i] = ((r[0] & iBit[i]) > 0) ? (byte)1 : (byte)0;
                                bAdvSup00[i] = ((r[1] & iBit[i]) > 0) ? (byte)1 : (byte)0;
                                _boxAdv[i].Checked = (bAdvSet00[i] == 1);
                                _boxAdv[i].BackColor = (bAdvSup00[i] == 1) ? SystemColors.Control : Color.Red;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < bAdvSet00.Length; i++)
                        {
                            bAdvSet00[i] = bAdvSup00[i] = 0;
                            _boxAdv[i].Checked = false;
                            _boxAdv[i].Enabled = false;
                        }
                    }

                    // A fixed query returns colour data, and only a reply of exactly 14 bytes is
                    // used. Bytes 4, 3 and 2 give the red, green and blue of the font colour, and
                    // bytes 8, 7 and 6 give its background.
                    my.SendData(DeviceToolkit.ToByteArray("1F281100F0"), false);
                    byte[] tm3 = my.TransferComplete(11, 999);
                    if (tm3.Length == 14)
                    {
                        FontColor_pbox.BackColor = Color.FromArgb(tm3[4], tm3[3], tm3[2]);
                        FontbgColor_pbox.BackColor = Color.FromArgb(tm3[8], tm3[7], tm3[6]);
                    }

                    // getMediaList reuses the open port to load the media list and is skipped once
                    // the port is no longer open.
                    if (my.IsOpen) getMediaList(my);
                }

                else if (Firmware_type == 9 || Firmware_type == 10 || Firmware_type == 11)
                {
                    // Types 9, 10 and 11 have no screen-mode list query, so iScreenModeList stays
                    // null for them.
                    iBaudRateList = iScreenModeList = iInterCharList = iCodePageList = iCommandModeList = null;

                    CB_Basic[5].Items.Clear();
                    CB_Basic[5].Items.Add("3.[ESC]+[DC1]");
                    CB_Basic[5].Items.Add("4.[ESC]+[DC4]");
                    LB_Basic[5].Text = "Msg Command :";
                    CB_Basic[5].SelectedIndex = 0;
                    CB_Basic[5].Visible = LB_Basic[5].Visible = true;

                    iBaudRateList = CBsetting(my, CMD.GetBaudRatelist, CB_Basic[0], 11, "USERV1");
                    iInterCharList = CBsetting(my, CMD.GetInterCharlist, CB_Basic[2], 11, "USERV1");
                    iCodePageList = CBsetting(my, CMD.GetCodePagelist, CB_Basic[3], 11, "USERV1");
                    // The device's code page index is saved in Current_CodePage_Set before any
                    // per-slot combo is changed.
                    Current_CodePage_Set = CB_Basic[3].SelectedIndex;
                    if(Firmware_type == 10) {
                        // For type 10, each code page item i is selected in the combo named with
                        // the prefix and i, using FindString to match the item text as a prefix.
                        for(int i = 0; i < CB_Basic[3].Items.Count; i++){
                            // Each code page item needs a matching CP<i> control in
                            // GB_LM730. If one is missing, Find returns an empty array, and
                            // indexing it throws into the error handler.
                            ComboBox _temp = GB_LM730.Controls.Find(UiText.ComboBoxNamePrefix + i, true)[0] as ComboBox;
                            _temp.SelectedIndex = _temp.FindString((string)CB_Basic[3].Items[i]);
                        }
                    }
                    iCommandModeList = CBsetting(my, CMD.GetCommandModelist, CB_Basic[4], 11, "USERV1");

                    // Ports whose list text contains "USBCDC" get the baud-rate combo disabled.
                    // The standby combo starts disabled until the settings block allows it.
                    if (COMselect_CB.SelectedItem.ToString().Contains("USBCDC")) CB_Basic[0].Enabled = false;
                    CB_Basic06.Enabled = false;
                    my.SendData(CMD.GetSetting_LM930, false);
                    Byte[] iHP = new byte[257];
                    // The settings block has to fill all 257 bytes within the 2000 limit; a
                    // shorter read throws and ends the whole read in the catch.
                    if (my.ReadData(ref iHP, iHP.Length, 2000) < 257)
                    {
                        throw (new Exception("Reply Data Error!"));
                    }
                    // Bytes 1 and 2 equal to 0x16 and 0x82 enable the standby combo and decode
                    // standby as for type 0. Any other pair switches the form to another model
                    // through ChangeModel.
                    if (iHP[1] == 0x16 && iHP[2] == 0x82)
                    {
                        CB_Basic06.Enabled = true;
                        my.SendData(CMD.GetStandbyMode, false);
                        byte[] iStandby = my.TransferComplete(170, 999);
                        int ss = iStandby[2] * 0x100 + iStandby[1];
                        if (ss == 0 || iStandby[0] == 0) CB_Basic06.SelectedIndex = 0;
                        else if (ss == 60) CB_Basic06.SelectedIndex = 1;
                        else if (ss <= 2700)
                        {
                            ss = ss / 300 + 1;
                            CB_Basic06.SelectedIndex = ss;
                        }
                    }
                    else
                    {
                        ChangeModel("UD205-FP306-KM517");
                    }

                    //for LM930
                    if (iHP[12] == 1)
                    {
                        // Byte 12 equal to 1 selects the second message command and sets
                        // iUpsideDown[0]; any other value selects the first and clears it.
                        CB_Basic[5].SelectedIndex = 1;
                        iUpsideDown[0] = 1;
                    }
                    else
                    {
                        CB_Basic[5].SelectedIndex = 0;
                        iUpsideDown[0] = 0;
                    }

                    // The 257 bytes become 514 hex characters, and taking 318 from position 34
                    // covers bytes 17 to 175. temp1 holds bytes 17 to 95 and temp2 holds bytes 97
                    // to 175, so byte 96 is skipped.
                    string mString = BitConverter.ToString(iHP).Replace("-", "").Substring(34, 318);
                    string temp1 = mString.Substring(0, 158);
                    string temp2 = mString.Substring(160, 158);
                    if (Firmware_type == 11)
                    {
                        // Type 11 takes its scroll flags from bytes 9 and 10, clears brev for
                        // later use, and shows both lines as raw hex.
                        Scroll_CK1.Checked = iHP[9] == 1;
                        Scroll_CK2.Checked = iHP[10] == 1;
                        brev = false;
                        string temp3 = temp1.Substring(0, temp1.Length).PadRight(iMsgL * 2, '0');
                        temp3 = brev ? DeviceToolkit.Text2Unicode(temp3) : temp3;
                        textBox[10].Text = temp1;
                        temp3 = temp2.Substring(0, temp2.Length).PadRight(iMsgL * 2, '0');
                        temp3 = brev ? DeviceToolkit.Text2Unicode(temp3) : temp3;
                        textBox[11].Text = temp2;
                    }
                    else if (Firmware_type == 9)
                    {
                        // Type 9 shows both lines as hex exactly as received.
                        MsgL1_01.Text = temp1;
                        MsgL2_01.Text = temp2;
                    }
                    else
                    {
                        string LineAscii = "";
                        string LineAscii2 = "";
                        // Type 10 keeps the second byte of each two-byte pair, so "0041" followed
                        // by "0042" yields "4142". With 158 hex characters this takes 39 pairs and
                        // drops the last byte.
                        for (int i = 0; i < temp1.Length / 4; i++)
                        {
                            LineAscii = LineAscii + temp1.Substring(4 * i + 2, 2);
                        }
                        for (int i2 = 0; i2 < temp2.Length / 4; i2++)
                        {
                            LineAscii2 = LineAscii2 + temp2.Substring(4 * i2 + 2, 2);
                        }

                        MsgL1_01.Text = LineAscii;
                        MsgL2_01.Text = LineAscii2;
                    }
                }
                else if (Firmware_type == 12)
                {
                    // Type 12 switches the form to a fixed model and resets defaults, then reads
                    // identity, lists and standby as type 0 does.
                    ChangeModel("UD205-FDA07");
                    SetDef(0);

                    for (int i = 3; i < 8; i++)
                    {
                        my.SendData(bCmdRead[i], false);
                        my.CheckComPortBuffSize(1, 1500);
                        textBox[i].Text = DeviceToolkit.ReadByte2Str(my.TransferComplete(0, 999), false);
                    }

                    iBaudRateList = iScreenModeList = iInterCharList = iCodePageList = iCommandModeList = null;
                    iBaudRateList = CBsetting(my, CMD.GetBaudRatelist, CB_Basic[0], 11, "USERV1");
                    iScreenModeList = CBsetting(my, CMD.GetScreenModelist, CB_Basic[1], 0);
                    iInterCharList = CBsetting(my, CMD.GetInterCharlist, CB_Basic[2], 11, "USERV1");
                    iCodePageList = CBsetting(my, CMD.GetCodePagelist, CB_Basic[3], 11, "USERV1");
                    iCommandModeList = CBsetting(my, CMD.GetCommandModelist, CB_Basic[4], 11, "USERV1");

                    my.SendData(CMD.GetStandbyMode, false);
                    byte[] iStandby = my.TransferComplete(170, 999);
                    int ss = iStandby[2] * 0x100 + iStandby[1];
                    if (ss == 0 || iStandby[0] == 0) CB_Basic06.SelectedIndex = 0;
                    else if (ss == 60) CB_Basic06.SelectedIndex = 1;
                    else if (ss <= 2700)
                    {
                        ss = ss / 300 + 1;
                        CB_Basic06.SelectedIndex = ss;
                    }

                    byte[] bReadMsgSection = CMD.GetWelcomemessage1;
                    // There are 3 message lines for the first screen mode and 4 for any other.
                    int rCount = CB_Basic[1].SelectedIndex == 0 ? 3 : 4;
                    CheckBox[] _box = new CheckBox[] { Scroll4_CK1, Scroll4_CK2, Scroll4_CK3, Scroll4_CK4 };
                    TextBox[] _tbox = new TextBox[] { TX_Msg4_01, TX_Msg4_02, TX_Msg4_03, TX_Msg4_04 };
                    for (int i = 0; i < rCount; i++)
                    {
                        bReadMsgSection[4] = (byte)(i + 1);
                        my.SendData(bReadMsgSection, false);
                        byte[] tm = my.TransferComplete(170, 999);
                        if (tm.Length < 1) {
                            break;
                        }
                        // Only the first two bytes and the last byte are dropped here before
                        // decoding as UTF-16.
                        byte[] data = new byte[tm.Length - 3];
                        _box[i].Checked = tm[1] > 0 ? true : false;
                        System.Buffer.BlockCopy(tm, 2, data, 0, tm.Length - 3);

                        _tbox[i].Text = Encoding.GetEncoding(1200).GetString(data);

                    }
                }
                else if (Firmware_type == 8)
                {
                    // Type 8 uses its own code page and screen-mode queries instead of CBsetting.
                    ChangeModel("FP306-KM517");
                    SetDef(0);

                    // GetCodepage_1D4970 returns the code page names and fills iCodePageList
                    // through ref.
                    sCodePageList = DeviceToolkit.GetCodepage_1D4970(my, ref iCodePageList);
                    CB_Basic04.Items.Clear();
                    CB_Basic04.Items.AddRange(sCodePageList);

                    my.SendData(CMD.AskScreenModeList_LD380_LM300, false);
                    // The screen-mode reply is a comma-separated list, and each entry's position
                    // becomes its value, so three entries give 0, 1, 2.
                    sScreenModeList = DeviceToolkit.ReadByte2Str(my.TransferComplete(0, 999), false).Split(',');
                    iScreenModeList = new int[sScreenModeList.Length];
                    for (int i = 0; i < iScreenModeList.Length; i++) iScreenModeList[i] = i;
                    CB_Basic02.Items.Clear();
                    CB_Basic02.Items.AddRange(sScreenModeList);

                    my.SendData(CMD.GetSetting_LD380, false);
                    byte[] b1 = my.TransferComplete(170, 999);
                    Byte[] MyByte;
                    // Settings bytes 11 and 13 to 16 are ASCII digits turned into indexes by
                    // subtracting 48, so '3' selects index 3. Byte 12 is not used.
                    CB_Basic[0].SelectedIndex = b1[11] - 48;
                    CB_Basic[1].SelectedIndex = b1[13] - 48;
                    CB_Basic[2].SelectedIndex = b1[14] - 48;
                    // Byte 15 above 0x40 is read as a lowercase letter counted from 16, so 'a'
                    // (97) gives 16 and 'b' gives 17.
                    CB_Basic[3].SelectedIndex = b1[15] > 0x40 ? b1[15] - 97 + 16 : b1[15] - 48;
                    CB_Basic[4].SelectedIndex = b1[16] - 48;

                    // Fixed seven-byte read command whose byte 5 selects the message block.
                    MyByte = new Byte[] { 0, 0, 0x1C, 0xDD, 0x00, 0xB0, 0x00 };
                    int mCount = 4;
                    CheckBox[] _box = new CheckBox[] { Scroll4_CK1, Scroll4_CK2, Scroll4_CK3, Scroll4_CK4 };
                    TextBox[] _tbox = new TextBox[] { TX_Msg4_01, TX_Msg4_02, TX_Msg4_03, TX_Msg4_04 };
                    for (int i = 0; i < mCount; i++)
                    {
                        // The block selector steps through 0xB0, 0xC0, 0xD0 and 0xE0 for messages
                        // 1 to 4.
                        MyByte[5] = (byte)(0xB0 + 0x10 * i);
                        my.SendData(MyByte, false);
                        // Up to 256 bytes are read and decoded as big-endian UTF-16 with NUL
                        // characters removed. The scroll boxes are not touched for this type.
                        byte[] tm = my.ReadByte(256, 800, 0);
                        if (tm.Length < 1) {
                            break;
                        }
                        _tbox[i].Text = Encoding.BigEndianUnicode.GetString(tm).Replace("\0", "");
                    }
                }
                else if (Firmware_type == 7)
                {
                    ChangeModel("FD220");
                    // Type 7 returns the tab control to its first page.
                    if (tabControl1.SelectedIndex > 0) tabControl1.SelectedIndex = 0;

                    if (Bt_aSet.Visible)
                    {
                        // The loop covers only index 6, so only the GetManufacture reply is read
                        // into textBox[6].
                        for (int i = 6; i < 7; i++)
                        {
                            my.SendData(bCmdRead[i], false);
                            my.CheckComPortBuffSize(1, 500);
                            textBox[i].Text = DeviceToolkit.ReadByte2Str(my.TransferComplete(0, 999), false);
                        }
                    }
                    iBaudRateList = CBsetting(my, CMD.GetBaudRatelist, CB_Basic[0], 11, "USERV1");
                    iScreenModeList = CBsetting(my, CMD.GetScreenModelist, CB_Basic[1], 0);
                    iInterCharList = CBsetting(my, CMD.GetInterCharlist, CB_Basic[2], 11, "USERV1");
                    iCodePageList = CBsetting(my, CMD.GetCodePagelist, CB_Basic[3], 11, "USERV1");
                    iCommandModeList = CBsetting(my, CMD.GetCommandModelist, CB_Basic[4], 11, "USERV1");

                    int iI = 4;
                    CheckBox[] _box = new CheckBox[] { Scroll4_CK1, Scroll4_CK2, Scroll4_CK3, Scroll4_CK4 };
                    TextBox[] _tbox = new TextBox[] { TX_Msg4_01, TX_Msg4_02, TX_Msg4_03, TX_Msg4_04 };
                    for (int i = 0; i < iI; i++)
                    {
                        bCmdRead[13][4] = (byte)(i + 1);
                        my.SendData(bCmdRead[13], false);
                        byte[] tm = my.TransferComplete(170, 999);
                        if (tm.Length < 1) {
                            break;
                        }
                        _box[i].Checked = tm[1] > 0;

                        // The two header bytes are zeroed so they become NUL characters after
                        // decoding with acp, and the Replace below removes them.
                        tm[0] = 0;
                        tm[1] = 0;

                        _tbox[i].Text = Encoding.GetEncoding(acp).GetString(tm).Replace("\0", "");
                    }
                }
                else
                {
                    // Types 2, 4 and 5 reset defaults and load code page names from
                    // GetCodepage_1D4970, and CB_Basic03 is emptied.
                    if (Firmware_type == 2 || Firmware_type == 4 || Firmware_type == 5)
                    {
                        SetDef(0);

                        CB_Basic03.Items.Clear();
                        sCodePageList = DeviceToolkit.GetCodepage_1D4970(my, ref iCodePageList);
                        CB_Basic04.Items.Clear();
                        CB_Basic04.Items.AddRange(sCodePageList);
                    }
                    byte[] iHP = null;

                    if (Firmware_type == 4)
                    {
                        ChangeModel("FD309-FL010-K100-FP010-KM510");
                        SetDef(0);

                        // Type 4 sends a fixed command before requesting its settings block.
                        my.SendData(DeviceToolkit.ToByteArray("1f280b72050100"), false);

                        my.SendData(CMD.GetSetting_LCM, false);
                        iHP = new byte[116];
                        // The block has to hold more than 115 bytes within the 5000 limit,
                        // otherwise a reply error is thrown. A good read is followed by another
                        // fixed command.
                        if (my.ReadData(ref iHP, iHP.Length, 5000) > 115)
                        {
                            my.SendData(DeviceToolkit.ToByteArray("1B401F4500"), false);

                            // Byte 11 equal to 0x33, ASCII '3', selects the first option; any
                            // other value selects the second.
                            CB_Basic01.SelectedIndex = iHP[11] == 0x33 ? 0 : 1;
                        }
                        else throw (new Exception("Reply Data Error!"));
                        // The code page index is found by matching iHP[15] against iCodePageList.
                        // The first match wins, and no match leaves the selection unchanged.
                        for (int i = 0; i < 256; i++)
                        {
                            if (iCodePageList[i] == iHP[15])
                            {
                                CB_Basic04.SelectedIndex = i;
                                break;
                            }
                        }
                        // Bytes 16 and 17 are ASCII digits, and subtracting 48 gives the index.
                        CB_Basic05.SelectedIndex = (int)iHP[16] - 48;
                        CB_Basic06.SelectedIndex = (int)iHP[17] - 48;

                        string mString = BitConverter.ToString(iHP).Replace("-", "").Substring(34 * 2);
                        int firmware = DeviceToolkit.ToInt(textBox[5].Text);
                        MsgL1_01.Text = mString.Substring(0, 80);
                        if (firmware == 657300) MsgL2_01.Text = mString.Substring(84, 80);
                        else MsgL2_01.Text = mString.Substring(80, 80);
                    }
                    else if (Firmware_type == 5)
                    {
                        ChangeModel("UD205-FD209-F60A-N30D");
                        SetDef(0);

                        // A fixed command is sent and its reply drained, so the settings reply
                        // starts from a clean buffer.
                        my.SendData(DeviceToolkit.ToByteArray("1B401F4300"), false);
                        my.TransferComplete(0, 999);

                        my.SendData(CMD.GetSetting_LD, false);
                        // The read throws if the first buffer check fails. After that the check
                        // with 157 runs before the whole reply is taken.
                        if (!my.CheckComPortBuffSize(1, 500)) throw (new Exception("Reply Data Error!"));
                        my.CheckComPortBuffSize(157, 2000);
                        iHP = my.TransferComplete(0, 999);

                        // Bytes 2, 4, 6 and 7 are used directly as combo indexes.
                        CB_Basic02.SelectedIndex = iHP[2];
                        CB_Basic04.SelectedIndex = (int)iHP[4];
                        CB_Basic05.SelectedIndex = (int)iHP[6];
                        CB_Basic06.SelectedIndex = (int)iHP[7];

                        string mString = BitConverter.ToString(iHP).Replace("-", "");
                        string MsgString1 = mString.Substring(30, 80);
                        string MsgString2 = mString.Substring(110, 160);
                        MsgL1_01.Text = mString.Substring(74, 80);
                        MsgL2_01.Text = mString.Substring(154, 160);
                        // Byte 3 is a bit pair: 1 sets scroll, 2 sets overwrite, and 3 sets both.
                        Scroll_CK1.Checked = iHP[3] == 0x01 || iHP[3] == 0x03;  //Scroll
                        Scroll_CK2.Checked = iHP[3] == 0x02 || iHP[3] == 0x03;  //Overwrite
                        // A closing fixed command is sent once the settings are read.
                        my.SendData(DeviceToolkit.ToByteArray("1F280d00"), false);
                    }
                    else
                    {
                        // Every type not handled above uses the generic model and the
                        // GetSetting_HP220 block.
                        ChangeModel("VFD_Driver");
                        SetDef(0);
                        // Type 6 waits an extra second before the settings query.
                        if (Firmware_type == 6) Thread.Sleep(1000);
                        my.SendData(CMD.GetSetting_HP220, false);
                        // This uses the same two-stage buffer check as type 5, with 127 bytes
                        // expected.
                        if (!my.CheckComPortBuffSize(1, 500)) { throw (new Exception("Reply Data Error!")); }
                        my.CheckComPortBuffSize(127, 2000);
                        iHP = my.TransferComplete(0, 999);

                        // A string of 40 NUL characters is sent after the read.
                        my.SendData(DeviceToolkit.ToByteArray("".PadRight(40).Replace(' ', char.MinValue)), false);

                        // Bytes 1, 2, 4 and 6 are indexes. Type 2 puts byte 4 into the code page
                        // combo loaded above, and other types put it into CB_Basic03.
                        CB_Basic06.SelectedIndex = (int)iHP[1];
                        CB_Basic01.SelectedIndex = (int)iHP[2];
                        if (Firmware_type == 2) CB_Basic04.SelectedIndex = (int)iHP[4];
                        else CB_Basic03.SelectedIndex = (int)iHP[4];
                        CB_Basic05.SelectedIndex = (int)iHP[6];
                        Scroll_CK1.Checked = Scroll_CK2.Checked = false;

                        string mString = BitConverter.ToString(iHP).Replace("-", "");
                        MsgL1_01.Text = mString.Substring(14, 40);
                        MsgL2_01.Text = mString.Substring(54, 80);
                        // DoEvents lets pending UI messages run before the check boxes are set.
                        Application.DoEvents();
                        // Byte 3 maps inversely to the boxes: 0 checks both, 1 checks only
                        // Scroll_CK2, 2 checks only Scroll_CK1, and 3 checks neither. Other values
                        // keep the false set above.
                        switch (iHP[3])
                        {
                            case 0:
                                Scroll_CK1.Checked = Scroll_CK2.Checked = true;
                                break;
                            case 1:
                                Scroll_CK1.Checked = false;
                                Scroll_CK2.Checked = true;
                                break;
                            case 2:
                                Scroll_CK1.Checked = true;
                                Scroll_CK2.Checked = false;
                                break;
                            case 3:
                                Scroll_CK1.Checked = Scroll_CK2.Checked = false;
                                break;
                        }

                        // Everything from byte 67 on is kept as hex in otherSet.
                        otherSet = mString.Substring(134);
                    }
                }

                // The graphic list is rebuilt from the .bmp files in the Graphic folder next to
                // the executable, except when the selected model is the one named here.
                if (Directory.Exists(Application.StartupPath + "\\Graphic") && (Model_CB.SelectedItem.ToString() != "UD205-FP306-KM517"))
                {
                    string gPath = Application.StartupPath + "\\Graphic\\";
                    string[] bmplist = Directory.GetFiles(gPath, "*.bmp");
                    // Each list item is the file name without the folder and ".bmp".
                    for (int k = 0; k < bmplist.Length; k++) bmplist[k] = Path.GetFileName(bmplist[k]).Replace(".bmp", "");
                    LxB_G.Items.Clear();
                    LxB_G.Items.AddRange(bmplist);
                }

                // FirNum is parsed before the "V " trim, so the label text and the number both
                // come from the same reply text.
                int FirNum = DeviceToolkit.ToInt(textBox[5].Text);
                // Text containing "V " loses its first character.
                if (textBox[5].Text.Contains("V ")) textBox[5].Text = textBox[5].Text.Substring(1);
                // A firmware number of zero or less shows the message that manual upload is not
                // offered.
                if (FirNum > 0) LB_FW.Text = "Firmware :" + textBox[5].Text;
                else LB_FW.Text = "This model can't upload manually!";
                // cgType records whether the graphic button was visible before this read, so a
                // change to hidden can be detected.
                bool cgType = Bt_Graphic.Visible;
                // The graphic button shows for the first model only with firmware at least 16270
                // and not 657300, and for the two other models at any firmware.
                bool visible_Bit = (Model_CB.SelectedItem.ToString() == "UD205-FD209-F60A-N30D" && (FirNum >= 16270) && FirNum != 657300) ||
                    (Model_CB.SelectedItem.ToString() == "UD205-FD209-F60A-N30E") ||
                    (Model_CB.SelectedItem.ToString() == "FD220");
                Bt_Graphic.Visible = visible_Bit;

                Bt_tdGraphic.Visible = Model_CB.SelectedItem.ToString() == "UD205-FD209-F60A-N30D";
                groupBox8.Visible = Model_CB.SelectedItem.ToString() == "UD205-FD209-F60A-N30D";
                // TP_TDGraphic_Init runs only when that button is shown, while
                // checkFileNeedDownload runs for every device.
                if(Bt_tdGraphic.Visible) TP_TDGraphic_Init();
                checkFileNeedDownload();

                // If the graphic button went from visible to hidden, the basic page is opened; if
                // it is visible, the logo settings are read.
                if (cgType && !visible_Bit) Bt_Basic_Click(Bt_Basic, null);
                else if (visible_Bit)
                {
                    my.SendData(CMD.GetMsgType, false);
                    byte[] tm1 = my.TransferComplete(170, 999);
                    // Byte 0 equal to 1 checks CK_MsgLogo, and a reply shorter than four bytes
                    // hides the graphic button again.
                    CK_MsgLogo.Checked = (tm1.Length > 0 && tm1[0] == 1);
                    if (tm1.Length < 4) Bt_Graphic.Visible = false;
                    else
                    {
                        my.SendData(CMD.GetMsgLogoSec, false);
                        byte[] tmp = my.TransferComplete(170, 999);
                        if (tmp.Length != 0)
                        {
                            // Byte 0 is shown as seconds in TX_Gsec and byte 2 as the width. Byte
                            // 2 of the logo-number reply gives the count, so 3 adds the items "1",
                            // "2" and "3".
                            TX_Gsec.Text = tmp[0].ToString();
                            label8.Text = "Width: " + tmp[2] + " pixels";
                            my.SendData(CMD.GetMsgLogoNo, false);
                            byte[] tmp1 = my.TransferComplete(170, 999);
                            comboBox8.Items.Clear();
                            if (tmp1.Length > 2)
                            {
                                for (int i = 0; i < tmp1[2]; i++) comboBox8.Items.Add((i + 1).ToString());
                            }
                        }
                    }
                    // For that model from firmware 30560, the logo-number reply also sets the
                    // scroll flag from byte 0 and the start and end addresses from bytes 1 and 2,
                    // shown one-based so 0 appears as "1". An empty reply throws into the catch.
                    if (Model_CB.SelectedItem.ToString() == "UD205-FD209-F60A-N30D" && FirNum >= 30560)
                    {
                        my.SendData(CMD.GetMsgLogoNo, false);
                        byte[] tmp1 = my.TransferComplete(170, 999);
                        CK_IScroll03.Checked = (tmp1[0] == 1);
                        Graphic_Start_addr.Text = (tmp1[1] + 1).ToString();
                        Graphic_end_addr.Text = (tmp1[2] + 1).ToString();
                    }
                }

                // For that model the scroll group and the first scroll controls are hidden and the
                // address fields shown; other models hide the address fields.
                if (Model_CB.SelectedItem.ToString() == "UD205-FD209-F60A-N30D")
                {
                    groupBox7.Visible = CK_IScroll01.Visible = CB_IScroll01.Visible = false;

                    label9.Visible = Graphic_Start_addr.Visible = Graphic_end_addr.Visible = CK_IScroll02.Visible = true;
                }
                else
                {
                    label9.Visible = Graphic_Start_addr.Visible = Graphic_end_addr.Visible = CK_IScroll02.Visible = false;
                }
            }
            catch
            {
                // Every exception in the read, including a short reply indexed past its end, is
                // reported the same way and sets bError.
                bError = true;
                MessageBox.Show("Reply Data Error!");
            }
            finally
            {
                if (Bt_Msg01.Visible)
                {
                    // When the message boxes are shown, any line whose length is not iMsgL is
                    // reset: to empty when iMsgL is 2, otherwise to 20 spaces. MsgL1 lines holding
                    // two spaces are reset too.
                    for (int i = 0; i < MsgL1.Length; i++) if (MsgL1[i].Text.Length != iMsgL || MsgL1[i].Text == "  ") MsgL1[i].Text = iMsgL == 2 ? "" : "                    ";
                    for (int j = 0; j < MsgL2.Length; j++) if (MsgL2[j].Text.Length != iMsgL) MsgL2[j].Text = iMsgL == 2 ? "" : "                    ";
                }
                // The port is closed and the form re-enabled whether the read succeeded, failed or
                // returned early.
                my.Close();
                GC.Collect();
                AllEnabled(true);
            }
        }


    }
}
