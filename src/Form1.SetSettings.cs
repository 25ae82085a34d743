/*
 * Pushes the settings chosen on the form to a connected display over a serial port, then reports
 * success or failure. A single click handler picks one protocol according to Firmware_type. Each
 * protocol sends its own sequence of commands, fills payload bytes from the form's combo boxes,
 * check boxes and message cells, and checks the device's reply bytes. Any failed check throws,
 * which routes control to one shared catch block that shows an error and sets bError. The finally
 * block always closes the port and re-enables the form.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace VFD_Setup
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Disables the form, checks the connection, opens the port, sends a reset and then the
		/// branch for the current Firmware_type. Several branches reuse the fields RDmode,
		/// bDownload, bBluetooth, iMsgL, brev, acp and otherSet, as well as the value lists, which
		/// are expected to match the combo boxes index for index. A null sender suppresses the
		/// success message but not the error message.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Set_Bt_Click(object sender, EventArgs e)
		{
			// The first five commands line up by index with basicCombos and the five value lists.
			// Commands 5 to 8 carry message lines, 9 carries the colour and 10 the message type.
			// Branches write payload bytes into these arrays at offsets 4 and 5 before sending
			// them.
			byte[][] commands = new byte[11][]
			{
				CMD.SetBaudRate,
				CMD.SetScreenMode,
				CMD.SetInterChar,
				CMD.SetCodePage,
				CMD.SetCommandMode,
				CMD.SetMsg_L1,
				CMD.SetMsg_L2,
				CMD.SetMsg_L3,
				CMD.SetMsg_L4,
				CMD.SetColor,
				CMD.SetMsgType
			};
			// These map to indexes 0 to 4 of commands and of the value lists, so their order must
			// match.
			ComboBox[] basicCombos = new ComboBox[5]
			{
				CB_Basic01,
				CB_Basic02,
				CB_Basic03,
				CB_Basic04,
				CB_Basic05
			};
			// One serial object is used for the whole click. It is opened in the else branch below
			// and closed in finally on every path, including early validation failures.
			CSerial cSerial = new CSerial();
			bool success = true;
			try
			{
				// The form stays disabled until finally calls AllEnabled(true), so a second click
				// can't start a parallel transfer.
				AllEnabled(false);
				// Lets the form repaint as disabled before the blocking serial work below starts.
				Application.DoEvents();
				if (!RDmode && tabControl1.SelectedIndex > 1)
				{
					tabControl1.SelectedIndex = 0;
				}
				// The model is read before the firmware check, so the comparison below can detect
				// whether that check changed the selected model.
				string model = Model_CB.SelectedItem.ToString();
				// A result of -1 stops the run before any port is opened. success is set to false
				// so no success message is shown.
				if (CKBuad_Firmware(bShow: false) == -1)
				{
					MessageBox.Show(OSC.Decode(1646));
					success = false;
				}
				else if (model != Model_CB.SelectedItem.ToString())
				{
					MessageBox.Show(OSC.Decode(2284));
					success = false;
				}
				else
				{
					// The port name is the text before the first space of the combo text. If there
					// is no space, IndexOf returns -1, Substring throws, and the catch block
					// reports the error.
					string portName = COMselect_CB.Text.Substring(0, COMselect_CB.Text.IndexOf(' '));
					cSerial.Open(portName, DeviceToolkit.ToInt(Baudselect_CB.Text));
					cSerial.ClearComPortBuff();
					// Type 0 gets the binary reset command. Every other type gets a text command
					// padded to 40 characters with one substring replaced.
					if (Firmware_type == 0)
					{
						cSerial.SendData(CMD.Reset);
					}
					else
					{
						cSerial.SendData(DeviceToolkit.ToByteArray(OSC.Decode(1718).PadRight(40).Replace(OSC.Decode(1726), OSC.Decode(1732))));
					}
					// Gives the device 300 ms after the reset before the first setting is sent.
					Thread.Sleep(300);
					switch (Firmware_type)
					{
					case 0:
					{
						int[][] valueLists = new int[5][]
						{
							iBaudRateList,
							iScreenModeList,
							iInterCharList,
							iCodePageList,
							iCommandModeList
						};
						// With bBluetooth set, the loop starts at 1, so the baud-rate command at
						// index 0 is never sent over a Bluetooth link.
						for (int i = (bBluetooth ? 1 : 0); i < basicCombos.Length; i++)
						{
							// A selection beyond the end of its value list is skipped rather than
							// sent. Otherwise the mapped value goes into byte 4, the command is
							// sent, and a single reply byte other than 170 aborts the run.
							if (basicCombos[i].SelectedIndex < valueLists[i].Length)
							{
								commands[i][4] = (byte)valueLists[i][basicCombos[i].SelectedIndex];
								cSerial.SendData(commands[i]);
								if (cSerial.ReadByte(1)[0] != 170)
								{
									throw new Exception(OSC.Decode(1914));
								}
							}
						}
						byte[] setStandbyMode = CMD.SetStandbyMode;
						// Byte 4 is 0 only when the first standby entry is selected. The entry's
						// number is taken as minutes and converted to seconds.
						setStandbyMode[4] = (byte)((CB_Basic06.SelectedIndex != 0) ? 1 : 0);
						int standbySeconds = DeviceToolkit.ToInt(CB_Basic06.SelectedItem.ToString()) * 60;
						if (standbySeconds > 0)
						{
							// The seconds are split low byte first. For example, if ToInt returns
							// 5, standbySeconds is 300, so byte 5 gets 44 and byte 6 gets 1. For a
							// zero value, bytes 5 and 6 keep whatever the command array already
							// holds.
							setStandbyMode[5] = (byte)(standbySeconds % 256);
							setStandbyMode[6] = (byte)((standbySeconds >= 256) ? (standbySeconds / 256) : 0);
						}
						if (!cSerial.Check_return(setStandbyMode, 170, 1))
						{
							throw new Exception(OSC.Decode(1914));
						}
						// The cells are walked from last to first. While only trailing cells equal
						// the first decoded value, each adds the second decoded value at the end
						// instead of its own text. From the first other cell onward, every cell is
						// prepended unchanged. Each cell is also zero-padded to iMsgL in the text
						// box itself.
						string line1 = string.Empty;
						bool trailing = true;
						for (int idx = MsgL1.Length - 1; idx >= 0; idx--)
						{
							MsgL1[idx].Text = MsgL1[idx].Text.PadLeft(iMsgL, '0');
							if (trailing && MsgL1[idx].Text == OSC.Decode(2272))
							{
								line1 += OSC.Decode(2338);
							}
							else
							{
								line1 = MsgL1[idx].Text + line1;
								trailing = false;
							}
						}
						// With brev set, the joined line goes through Text2Unicode before sending.
						line1 = ((!brev) ? line1 : DeviceToolkit.Text2Unicode(line1));
						// Byte 5 of the line-1 command holds the scroll flag. The command goes out
						// first, then the line data plus a suffix, which must be answered with 170
						// within the two-argument check.
						commands[5][5] = (byte)(Scroll_CK1.Checked ? 1 : 0);
						cSerial.SendData(commands[5]);
						if (!cSerial.Check_return(DeviceToolkit.ToByteArray(line1 + OSC.Decode(2338)), 170, 2))
						{
							throw new Exception(OSC.Decode(1914));
						}
						string line2 = string.Empty;
						trailing = true;
						for (int idx = MsgL2.Length - 1; idx >= 0; idx--)
						{
							MsgL2[idx].Text = MsgL2[idx].Text.PadLeft(iMsgL, '0');
							if (trailing && MsgL2[idx].Text == OSC.Decode(2272))
							{
								line2 += OSC.Decode(2338);
							}
							else
							{
								line2 = MsgL2[idx].Text + line2;
								trailing = false;
							}
						}
						line2 = ((!brev) ? line2 : DeviceToolkit.Text2Unicode(line2));
						commands[6][5] = (byte)(Scroll_CK2.Checked ? 1 : 0);
						cSerial.SendData(commands[6]);
						if (!cSerial.Check_return(DeviceToolkit.ToByteArray(line2 + OSC.Decode(2338)), 170, 2))
						{
							throw new Exception(OSC.Decode(1914));
						}
						byte[] setMsgType = CMD.SetMsgType;
						// Byte 4 is 1 when the logo option is checked. The logo itself is
						// downloaded only if the option is set and LxB_G has at least one item.
						setMsgType[4] = (byte)(CK_MsgLogo.Checked ? 1 : 0);
						if (!cSerial.Check_return(setMsgType, 170, 1))
						{
							throw new Exception(OSC.Decode(1914));
						}
						if (CK_MsgLogo.Checked && LxB_G.Items.Count > 0)
						{
							LogoDown(cSerial);
						}
						// Runs when groupBox4 is visible or bDownload is set.
						if (groupBox4.Visible || bDownload)
						{
							CheckBox[] spBoxes = new CheckBox[8]
							{
								CK_SP01,
								CK_SP02,
								CK_SP03,
								CK_SP04,
								CK_SP05,
								CK_SP06,
								CK_SP07,
								CK_SP08
							};
							byte[] bitMasks = new byte[8]
							{
								1,
								2,
								4,
								8,
								16,
								32,
								64,
								128
							};
							// Each checked box sets one bit, with box j giving mask 1 << j. For
							// example, boxes 1 and 3 give 1 | 4 = 5, which BitConverter.ToString
							// renders as "05" after the decoded prefix.
							byte[] spValue = new byte[1];
							for (int j = 0; j < spBoxes.Length; j++)
							{
								if (spBoxes[j].Checked)
								{
									spValue[0] |= bitMasks[j];
								}
							}
							cSerial.SendData(DeviceToolkit.ToByteArray(OSC.Decode(2350) + BitConverter.ToString(spValue)));
							cSerial.TransferComplete();
						}
						// In RD or download mode with any of the five boxes checked, the port is
						// closed while button2_Click runs and reopened afterward with the
						// parameterless Open. Otherwise a text command plus a restart command is
						// sent, choosing ReStart_R or ReStart by model.
						if ((RDmode || bDownload) && (checkBox01.Checked || checkBox02.Checked || checkBox03.Checked || checkBox05.Checked || checkBox08.Checked))
						{
							cSerial.Close();
							button2_Click(null, null);
							cSerial.Open();
						}
						else if (model == OSC.Decode(278) || model == OSC.Decode(278) || model == OSC.Decode(278))
						{
							cSerial.SendData(DeviceToolkit.ToByteArray(OSC.Decode(2370)));
							cSerial.SendData(CMD.ReStart_R);
						}
						else
						{
							cSerial.SendData(DeviceToolkit.ToByteArray(OSC.Decode(2370)));
							cSerial.SendData(CMD.ReStart);
						}
						break;
					}
					case 1:
					case 2:
					case 3:
					case 6:
					{
						cSerial.SendData(DeviceToolkit.ToByteArray(OSC.Decode(2406)));
						// This handshake expects 75, not 170, within 800 ms before the settings
						// string is sent.
						if (cSerial.ReadByte(1, 800)[0] != 75)
						{
							throw new Exception(OSC.Decode(1914));
						}
						int scrollMode = (Scroll_CK1.Checked ? (Scroll_CK2.Checked ? 0 : 2) : (Scroll_CK2.Checked ? 1 : 3));
						// Type 2 takes the code page from CB_Basic04. Types 1, 3 and 6 take it
						// from CB_Basic03.
						int codePageIndex = (Firmware_type == 2) ? CB_Basic04.SelectedIndex : CB_Basic03.SelectedIndex;
						string setting = OSC.Decode(1752) + string.Format(OSC.Decode(2450), CB_Basic06.SelectedIndex, CB_Basic01.SelectedIndex, scrollMode, codePageIndex, CB_Basic05.SelectedIndex);
						string line1 = string.Empty;
						string line2 = string.Empty;
						for (int k = 0; k < MsgL1.Length; k++)
						{
							line1 += MsgL1[k].Text.PadLeft(iMsgL, '0');
						}
						for (int l = 0; l < MsgL2.Length; l++)
						{
							line2 += MsgL2[l].Text.PadLeft(iMsgL, '0');
						}
						// When otherSet is empty, 120 '0' characters stand in its place. The whole
						// string is then right-padded with '0' to 256 characters before
						// conversion.
						setting = setting + line1 + line2 + ((otherSet == "") ? "".PadRight(120, '0') : otherSet);
						cSerial.SendData(DeviceToolkit.ToByteArray(setting.PadRight(256, '0')));
						// Model index 4 gets 3500 ms to apply the settings, every other model 2000
						// ms. No reply is read in this branch.
						int delay = (Model_CB.SelectedIndex != 4) ? 2000 : 3500;
						Thread.Sleep(delay);
						break;
					}
					case 4:
					{
						cSerial.SendData(CMD.SetSetting_LCM);
						cSerial.TransferComplete();
						string codePageText = CB_Basic04.SelectedItem.ToString();
						int codePage = CB_Basic04.SelectedIndex;
						// The code page defaults to the combo index. An item whose text contains
						// one of four decoded markers is sent as 241 to 244 instead, with the
						// first match winning.
						if (codePageText.Contains(OSC.Decode(2518)))
						{
							codePage = 241;
						}
						else if (codePageText.Contains(OSC.Decode(2532)))
						{
							codePage = 242;
						}
						else if (codePageText.Contains(OSC.Decode(2546)))
						{
							codePage = 243;
						}
						else if (codePageText.Contains(OSC.Decode(2560)))
						{
							codePage = 244;
						}
						// Baud, command mode and standby are sent as offsets from the combo
						// indexes. For example, baud index 0 becomes 51 and command index 2
						// becomes 50.
						string setting = string.Format(OSC.Decode(2574), 51 + CB_Basic01.SelectedIndex, codePage, 48 + CB_Basic05.SelectedIndex, 48 + CB_Basic06.SelectedIndex) + OSC.Decode(2638);
						string line1 = string.Empty;
						string line2 = string.Empty;
						for (int m = 0; m < MsgL1.Length; m++)
						{
							line1 += MsgL1[m].Text.PadLeft(iMsgL, '0');
						}
						for (int n = 0; n < MsgL1.Length; n++)
						{
							line2 += MsgL2[n].Text.PadLeft(iMsgL, '0');
						}
						int firmware = DeviceToolkit.ToInt(textBox06.Text);
						// When textBox06 parses to 657300, a separator goes between the two lines
						// and the tail is padded to 286 characters. Otherwise the lines and tail
						// are joined directly. LockSetting_LCM always follows the settings.
						setting = ((firmware != 657300) ? (setting + line1 + line2 + OSC.Decode(2264)) : (setting + line1 + OSC.Decode(2338) + line2 + OSC.Decode(2264).PadRight(286, '0')));
						cSerial.SendData(DeviceToolkit.ToByteArray(setting));
						cSerial.SendData(CMD.LockSetting_LCM);
						break;
					}
					case 5:
					{
						// Two unacknowledged text commands come first. The third must be answered
						// with 170 within 800 ms before the settings string is sent.
						cSerial.SendData(DeviceToolkit.ToByteArray(OSC.Decode(2706)));
						cSerial.TransferComplete();
						cSerial.SendData(DeviceToolkit.ToByteArray(OSC.Decode(1752)));
						cSerial.TransferComplete();
						cSerial.SendData(DeviceToolkit.ToByteArray(OSC.Decode(2750)));
						if (cSerial.ReadByte(1, 800)[0] != 170)
						{
							throw new Exception(OSC.Decode(1914));
						}
						int scrollMode = ((Scroll_CK1.Checked ? 1 : 0) + (Scroll_CK2.Checked ? 2 : 0));
						string setting = string.Format(OSC.Decode(2770), CB_Basic01.SelectedIndex, scrollMode, CB_Basic04.SelectedIndex, CB_Basic05.SelectedIndex, CB_Basic06.SelectedIndex, CB_Basic02.SelectedIndex);
						string line1 = string.Empty;
						string line2 = string.Empty;
						for (int k = 0; k < MsgL1.Length; k++)
						{
							line1 += MsgL1[k].Text.PadLeft(iMsgL, '0');
						}
						for (int l = 0; l < MsgL2.Length; l++)
						{
							line2 += MsgL2[l].Text.PadLeft(iMsgL, '0');
						}
						// A decoded field padded to 56 characters separates the formatted settings
						// from the two message lines. The settings and a final commit command must
						// each be answered with 170.
						setting = setting + OSC.Decode(2854).PadRight(56, '0') + line1 + line2;
						cSerial.SendData(DeviceToolkit.ToByteArray(setting));
						if (cSerial.ReadByte(1, 800)[0] != 170)
						{
							throw new Exception(OSC.Decode(1914));
						}
						cSerial.SendData(DeviceToolkit.ToByteArray(OSC.Decode(2860)));
						if (cSerial.ReadByte(1, 800)[0] != 170)
						{
							throw new Exception(OSC.Decode(1914));
						}
						break;
					}
					case 7:
					{
						int[][] valueLists = new int[5][]
						{
							iBaudRateList,
							iScreenModeList,
							iInterCharList,
							iCodePageList,
							iCommandModeList
						};
						for (int i = (bBluetooth ? 1 : 0); i < basicCombos.Length; i++)
						{
							if (basicCombos[i].SelectedIndex < valueLists[i].Length)
							{
								commands[i][4] = (byte)valueLists[i][basicCombos[i].SelectedIndex];
								cSerial.SendData(commands[i]);
								if (cSerial.ReadByte(1)[0] != 170)
								{
									throw new Exception(OSC.Decode(1914));
								}
							}
						}
						// Each of the four lines is sent as a fixed prefix, then SetMsg with the
						// 1-based line number in byte 4, then the scroll flag, then the text. Both
						// SetMsg and the text must be acknowledged with 170.
						byte[] setMsg = CMD.SetMsg;
						byte[] scrollFlag = new byte[1];
						CheckBox[] scrollBoxes = new CheckBox[4]
						{
							Scroll4_CK1,
							Scroll4_CK2,
							Scroll4_CK3,
							Scroll4_CK4
						};
						TextBox[] msgBoxes = new TextBox[4]
						{
							TX_Msg4_01,
							TX_Msg4_02,
							TX_Msg4_03,
							TX_Msg4_04
						};
						for (int line = 0; line < 4; line++)
						{
							setMsg[4] = (byte)(line + 1);
							string hex = string.Empty;
							string text = msgBoxes[line].Text;
							// The text is encoded with code page acp and written out as hex by
							// BitConverter.ToString, with a decoded substring removed by Replace.
							hex += BitConverter.ToString(Encoding.GetEncoding(acp).GetBytes(text)).Replace(OSC.Decode(1746), "");
							scrollFlag[0] = (byte)(scrollBoxes[line].Checked ? 1 : 0);
							cSerial.SendData(DeviceToolkit.ToByteArray(OSC.Decode(2338)));
							if (!cSerial.Check_return(setMsg, 170, 1))
							{
								throw new Exception(OSC.Decode(1914));
							}
							cSerial.SendData(scrollFlag);
							if (!cSerial.Check_return(DeviceToolkit.ToByteArray(hex + OSC.Decode(2338)), 170, 1))
							{
								throw new Exception(OSC.Decode(1914));
							}
						}
						// Type 7 always ends with ReStart_R, whatever the model and mode.
						cSerial.SendData(CMD.ReStart_R);
						break;
					}
					case 8:
					{
						// Each field is the combo index offset by 48, so index 3 gives 51. For the
						// code page, an index above 16 is offset by 81 instead, so 17 gives 98.
						byte[] setSetting_LD = CMD.SetSetting_LD380;
						setSetting_LD[12] = (byte)(CB_Basic01.SelectedIndex + 48);
						setSetting_LD[14] = (byte)(CB_Basic02.SelectedIndex + 48);
						setSetting_LD[15] = (byte)(CB_Basic03.SelectedIndex + 48);
						setSetting_LD[16] = (byte)((CB_Basic04.SelectedIndex <= 16) ? (CB_Basic04.SelectedIndex + 48) : (CB_Basic04.SelectedIndex + 81));
						setSetting_LD[17] = (byte)(CB_Basic05.SelectedIndex + 48);
						cSerial.Send(setSetting_LD);
						// This is the only branch that expects an 8-byte reply. Both of its last
						// two bytes must be 170.
						byte[] reply = cSerial.ReadByte(8, 800);
						if (reply.Length != 8 || reply[6] != 170 || reply[7] != 170)
						{
							throw new Exception(OSC.Decode(1914));
						}
						break;
					}
					case 12:
					{
						int[][] valueLists = new int[5][]
						{
							iBaudRateList,
							iScreenModeList,
							iInterCharList,
							iCodePageList,
							iCommandModeList
						};
						commands[0][4] = (byte)valueLists[0][basicCombos[0].SelectedIndex];
						cSerial.SendData(commands[0]);
						if (cSerial.ReadByte(1)[0] != 170)
						{
							throw new Exception(OSC.Decode(1914));
						}
						commands[1][4] = (byte)valueLists[1][basicCombos[1].SelectedIndex];
						cSerial.SendData(commands[1]);
						if (cSerial.ReadByte(1)[0] != 170)
						{
							throw new Exception(OSC.Decode(1914));
						}
						// Inter-character delay is reduced to two values: 8 for any non-first
						// selection and 0 for the first.
						commands[2][4] = (byte)((basicCombos[2].SelectedIndex != 0) ? 8 : 0);
						cSerial.SendData(commands[2]);
						if (cSerial.ReadByte(1)[0] != 170)
						{
							throw new Exception(OSC.Decode(1914));
						}
						// Only the first three code-page selections set byte 4, to 0, 1 or 244.
						// Any other selection sends the command with byte 4 unchanged.
						if (basicCombos[3].SelectedIndex == 0)
						{
							commands[3][4] = 0;
						}
						else if (basicCombos[3].SelectedIndex == 1)
						{
							commands[3][4] = 1;
						}
						else if (basicCombos[3].SelectedIndex == 2)
						{
							commands[3][4] = 244;
						}
						cSerial.SendData(commands[3]);
						if (cSerial.ReadByte(1)[0] != 170)
						{
							throw new Exception(OSC.Decode(1914));
						}
						string text1 = TX_Msg4_01.Text;
						// Code page 1200 is UTF-16 little-endian. The raw text bytes follow the
						// line command, and the terminator sent after them is what the two-byte
						// acknowledgement check waits on.
						byte[] bytes1 = Encoding.GetEncoding(1200).GetBytes(text1);
						commands[5][5] = (byte)(Scroll4_CK1.Checked ? 1 : 0);
						cSerial.SendData(commands[5]);
						cSerial.SendData(bytes1);
						if (!cSerial.Check_return(DeviceToolkit.ToByteArray(OSC.Decode(2338)), 170, 2))
						{
							throw new Exception(OSC.Decode(1914));
						}
						string text2 = TX_Msg4_02.Text;
						byte[] bytes2 = Encoding.GetEncoding(1200).GetBytes(text2);
						commands[6][5] = (byte)(Scroll4_CK2.Checked ? 1 : 0);
						cSerial.SendData(commands[6]);
						cSerial.SendData(bytes2);
						if (!cSerial.Check_return(DeviceToolkit.ToByteArray(OSC.Decode(2338)), 170, 2))
						{
							throw new Exception(OSC.Decode(1914));
						}
						string text3 = TX_Msg4_03.Text;
						byte[] bytes3 = Encoding.GetEncoding(1200).GetBytes(text3);
						commands[7][5] = (byte)(Scroll4_CK3.Checked ? 1 : 0);
						cSerial.SendData(commands[7]);
						cSerial.SendData(bytes3);
						if (!cSerial.Check_return(DeviceToolkit.ToByteArray(OSC.Decode(2338)), 170, 2))
						{
							throw new Exception(OSC.Decode(1914));
						}
						string text4 = TX_Msg4_04.Text;
						byte[] bytes4 = Encoding.GetEncoding(1200).GetBytes(text4);
						commands[8][5] = (byte)(Scroll4_CK4.Checked ? 1 : 0);
						cSerial.SendData(commands[8]);
						cSerial.SendData(bytes4);
						if (!cSerial.Check_return(DeviceToolkit.ToByteArray(OSC.Decode(2338)), 170, 2))
						{
							throw new Exception(OSC.Decode(1914));
						}
						if ((RDmode || bDownload) && (checkBox01.Checked || checkBox02.Checked || checkBox03.Checked || checkBox05.Checked || checkBox08.Checked))
						{
							cSerial.Close();
							button2_Click(null, null);
							cSerial.Open();
						}
						else if (model == OSC.Decode(278) || model == OSC.Decode(278) || model == OSC.Decode(278))
						{
							cSerial.SendData(DeviceToolkit.ToByteArray(OSC.Decode(2370)));
							cSerial.SendData(CMD.ReStart_R);
						}
						else
						{
							cSerial.SendData(DeviceToolkit.ToByteArray(OSC.Decode(2370)));
							cSerial.SendData(CMD.ReStart);
						}
						break;
					}
					case 9:
					case 10:
					case 11:
					{
						cSerial.SendData(CMD.GetSetting_LM930);
						// buff receives single status bytes. setting must come back complete at
						// 256 bytes within 2000 ms, or the run fails.
						byte[] buff = new byte[1];
						byte[] setting = new byte[256];
						// Read, modify, write: the device's 256-byte block is fetched and only the
						// chosen fields are changed. If there is no first byte at all, nothing is
						// written and the write fails.
						if (cSerial.Read(ref buff, 1, 1000) > 0)
						{
							if (buff[0] == 170)
							{
								if (cSerial.ReadData(ref setting, setting.Length, 2000) < 256)
								{
									throw new Exception(OSC.Decode(1914));
								}
								int[][] valueLists = new int[5][]
								{
									iBaudRateList,
									iScreenModeList,
									iInterCharList,
									iCodePageList,
									iCommandModeList
								};
								// With no baud list loaded, byte 4 becomes the combo index plus 3.
								// Otherwise it comes from the list.
								if (iBaudRateList == null)
								{
									setting[4] = (byte)(CB_Basic01.SelectedIndex + 3);
								}
								else
								{
									setting[4] = (byte)valueLists[0][CB_Basic01.SelectedIndex];
								}
								// Starting at 2, combos 2 to 4 write bytes 5 to 7. The screen-mode
								// combo at index 1 is not written into this block.
								for (int i = 2; i < basicCombos.Length; i++)
								{
									if (basicCombos[i].SelectedIndex < valueLists[i].Length)
									{
										setting[3 + i] = (byte)valueLists[i][basicCombos[i].SelectedIndex];
									}
								}
								setting[11] = (byte)CB_Basic07.SelectedIndex;
								// Type 11 uses two-character cells and also stores the scroll
								// flags at bytes 8 and 9. Types 9 and 10 use four-character cells
								// and leave those bytes as read.
								if (Firmware_type == 11)
								{
									string line1 = string.Empty;
									bool trailing = true;
									for (int idx = MsgL1.Length - 1; idx >= 0; idx--)
									{
										string cell = MsgL1[idx].Text.PadLeft(2, '0');
										if (trailing && cell == OSC.Decode(1732))
										{
											line1 += OSC.Decode(2264);
											continue;
										}
										line1 = cell + line1;
										trailing = false;
									}
									string line2 = string.Empty;
									trailing = true;
									for (int idx = MsgL2.Length - 1; idx >= 0; idx--)
									{
										string cell = MsgL2[idx].Text.PadLeft(2, '0');
										if (trailing && cell == OSC.Decode(1732))
										{
											line2 += OSC.Decode(2264);
											continue;
										}
										line2 = cell + line2;
										trailing = false;
									}
									setting[8] = (byte)(Scroll_CK1.Checked ? 1 : 0);
									setting[9] = (byte)(Scroll_CK2.Checked ? 1 : 0);
									Array.Copy(DeviceToolkit.ToByteArray(line1), 0, setting, 16, line1.Length / 2);
									Array.Copy(DeviceToolkit.ToByteArray(line2), 0, setting, 96, line2.Length / 2);
								}
								else
								{
									string line1 = string.Empty;
									bool trailing = true;
									for (int idx = MsgL1.Length - 1; idx >= 0; idx--)
									{
										string cell = MsgL1[idx].Text.PadLeft(4, '0');
										if (trailing && cell == OSC.Decode(2272))
										{
											line1 += OSC.Decode(2338);
											continue;
										}
										line1 = cell + line1;
										trailing = false;
									}
									string line2 = string.Empty;
									trailing = true;
									for (int idx = MsgL2.Length - 1; idx >= 0; idx--)
									{
										string cell = MsgL2[idx].Text.PadLeft(4, '0');
										if (trailing && cell == OSC.Decode(2272))
										{
											line2 += OSC.Decode(2338);
											continue;
										}
										line2 = cell + line2;
										trailing = false;
									}
									Array.Copy(DeviceToolkit.ToByteArray(line1), 0, setting, 16, line1.Length / 2);
									Array.Copy(DeviceToolkit.ToByteArray(line2), 0, setting, 96, line2.Length / 2);
								}
								cSerial.SendData(CMD.SetSetting_LM930);
								// Any byte returned within 500 ms allows the block to be written,
								// whatever its value. The write itself only needs some reply
								// within 1000 ms.
								if (cSerial.Read(ref buff, 1, 500) > 0)
								{
									cSerial.SendData(setting);
									if (cSerial.Read(ref buff, 1, 1000) < 1)
									{
										throw new Exception(OSC.Decode(1914));
									}
									// Only type 9 also sends the standby and message-type settings
									// and the logo. These use the same encoding as the type 0
									// branch.
									if (Firmware_type == 9)
									{
										byte[] standby = CMD.SetStandbyMode;
										standby[4] = (byte)((CB_Basic06.SelectedIndex != 0) ? 1 : 0);
										int standbySeconds = DeviceToolkit.ToInt(CB_Basic06.SelectedItem.ToString()) * 60;
										if (standbySeconds > 0)
										{
											standby[5] = (byte)(standbySeconds % 256);
											standby[6] = (byte)((standbySeconds >= 256) ? (standbySeconds / 256) : 0);
										}
										if (!cSerial.Check_return(standby, 170, 1))
										{
											throw new Exception(OSC.Decode(1914));
										}
										byte[] msgType = CMD.SetMsgType;
										msgType[4] = (byte)(CK_MsgLogo.Checked ? 1 : 0);
										if (!cSerial.Check_return(msgType, 170, 1))
										{
											throw new Exception(OSC.Decode(1914));
										}
										if (CK_MsgLogo.Checked && LxB_G.Items.Count > 0)
										{
											LogoDown(cSerial);
										}
									}
									cSerial.SendData(CMD.ReStart_R);
								}
								else
								{
									throw new Exception(OSC.Decode(1914));
								}
							}
							else
							{
								throw new Exception(OSC.Decode(1914));
							}
						}
						else
						{
							throw new Exception(OSC.Decode(1914));
						}
						break;
					}
					case 13:
					{
						// The line count is the number between the first ':' and the first 'X' or
						// 'x' of the screen-mode item. For example, "a:4x20" gives 4. An item
						// without both markers makes Substring or Convert throw, which ends in the
						// error message.
						int start = basicCombos[1].SelectedItem.ToString().IndexOf(':') + 1;
						int end = basicCombos[1].SelectedItem.ToString().ToUpper().IndexOf('X');
						int lineCount = Convert.ToInt32(basicCombos[1].SelectedItem.ToString().Substring(start, end - start));
						int[][] valueLists = new int[5][]
						{
							iBaudRateList,
							iScreenModeList,
							iInterCharList,
							iCodePageList,
							iCommandModeList
						};
						commands[0][4] = (byte)valueLists[0][basicCombos[0].SelectedIndex];
						cSerial.SendData(commands[0]);
						if (cSerial.ReadByte(1)[0] != 170)
						{
							throw new Exception(OSC.Decode(1914));
						}
						commands[1][4] = (byte)valueLists[1][basicCombos[1].SelectedIndex];
						cSerial.SendData(commands[1]);
						if (cSerial.ReadByte(1)[0] != 170)
						{
							throw new Exception(OSC.Decode(1914));
						}
						commands[2][4] = (byte)((basicCombos[2].SelectedIndex != 0) ? 8 : 0);
						cSerial.SendData(commands[2]);
						if (cSerial.ReadByte(1)[0] != 170)
						{
							throw new Exception(OSC.Decode(1914));
						}
						if (basicCombos[3].SelectedIndex == 0)
						{
							commands[3][4] = 0;
						}
						else if (basicCombos[3].SelectedIndex == 1)
						{
							commands[3][4] = 1;
						}
						else if (basicCombos[3].SelectedIndex == 2)
						{
							commands[3][4] = 244;
						}
						cSerial.SendData(commands[3]);
						if (cSerial.ReadByte(1)[0] != 170)
						{
							throw new Exception(OSC.Decode(1914));
						}
						byte[] standby = CMD.SetStandbyMode;
						standby[4] = (byte)((CB_Basic06.SelectedIndex != 0) ? 1 : 0);
						int standbySeconds = DeviceToolkit.ToInt(CB_Basic06.SelectedItem.ToString()) * 60;
						if (standbySeconds > 0)
						{
							standby[5] = (byte)(standbySeconds % 256);
							standby[6] = (byte)((standbySeconds >= 256) ? (standbySeconds / 256) : 0);
						}
						if (!cSerial.Check_return(standby, 170, 1))
						{
							throw new Exception(OSC.Decode(1914));
						}
						string text1 = TX_Msg4_01.Text;
						byte[] bytes1 = Encoding.GetEncoding(1200).GetBytes(text1);
						commands[5][5] = (byte)(Scroll4_CK1.Checked ? 1 : 0);
						cSerial.SendData(commands[5]);
						cSerial.SendData(bytes1);
						if (!cSerial.Check_return(DeviceToolkit.ToByteArray(OSC.Decode(2338)), 170, 2))
						{
							throw new Exception(OSC.Decode(1914));
						}
						string text2 = TX_Msg4_02.Text;
						byte[] bytes2 = Encoding.GetEncoding(1200).GetBytes(text2);
						commands[6][5] = (byte)(Scroll4_CK2.Checked ? 1 : 0);
						cSerial.SendData(commands[6]);
						cSerial.SendData(bytes2);
						if (!cSerial.Check_return(DeviceToolkit.ToByteArray(OSC.Decode(2338)), 170, 2))
						{
							throw new Exception(OSC.Decode(1914));
						}
						if (lineCount >= 3)
						{
							string text3 = TX_Msg4_03.Text;
							byte[] bytes3 = Encoding.GetEncoding(1200).GetBytes(text3);
							commands[7][5] = (byte)(Scroll4_CK3.Checked ? 1 : 0);
							cSerial.SendData(commands[7]);
							cSerial.SendData(bytes3);
							if (!cSerial.Check_return(DeviceToolkit.ToByteArray(OSC.Decode(2338)), 170, 2))
							{
								throw new Exception(OSC.Decode(1914));
							}
						}
						if (lineCount == 4)
						{
							string text4 = TX_Msg4_04.Text;
							byte[] bytes4 = Encoding.GetEncoding(1200).GetBytes(text4);
							commands[8][5] = (byte)(Scroll4_CK4.Checked ? 1 : 0);
							cSerial.SendData(commands[8]);
							cSerial.SendData(bytes4);
							if (!cSerial.Check_return(DeviceToolkit.ToByteArray(OSC.Decode(2338)), 170, 2))
							{
								throw new Exception(OSC.Decode(1914));
							}
						}
						// The colour command has its own 3000 ms acknowledgement and its own error
						// text, as do the colour data and message-type steps below.
						cSerial.SendData(commands[9]);
						if (cSerial.ReadByte(1, 3000)[0] != 170)
						{
							throw new Exception(OSC.Decode(2880));
						}
						// Each colour packet is a lead byte followed by the blue, green and red
						// components of the picture box's BackColor. Both packets are answered
						// together by two bytes that must both be 170.
						byte[] foreColor = new byte[4]
						{
							70,
							FontColor_pbox.BackColor.B,
							FontColor_pbox.BackColor.G,
							FontColor_pbox.BackColor.R
						};
						cSerial.SendData(foreColor);
						byte[] backColor = new byte[4]
						{
							66,
							FontbgColor_pbox.BackColor.B,
							FontbgColor_pbox.BackColor.G,
							FontbgColor_pbox.BackColor.R
						};
						cSerial.SendData(backColor);
						byte[] reply = cSerial.ReadByte(2, 1000);
						if (reply[0] != 170 || reply[1] != 170)
						{
							throw new Exception(OSC.Decode(2914));
						}
						commands[10][4] = (byte)CB_Basic07.SelectedIndex;
						cSerial.SendData(commands[10]);
						if (cSerial.ReadByte(1, 800)[0] != 170)
						{
							throw new Exception(OSC.Decode(2958));
						}
						if ((RDmode || bDownload) && (checkBox01.Checked || checkBox02.Checked || checkBox03.Checked || checkBox05.Checked || checkBox08.Checked))
						{
							cSerial.Close();
							button2_Click(null, null);
							cSerial.Open();
						}
						else if (model == OSC.Decode(278) || model == OSC.Decode(278) || model == OSC.Decode(278) || model == OSC.Decode(362))
						{
							cSerial.SendData(DeviceToolkit.ToByteArray(OSC.Decode(2370)));
							cSerial.SendData(CMD.ReStart_R);
						}
						else
						{
							cSerial.SendData(DeviceToolkit.ToByteArray(OSC.Decode(2370)));
							cSerial.SendData(CMD.ReStart);
						}
						break;
					}
					}
				}
			}
			catch
			{
				// Any exception from any branch ends here. The device may already have taken some
				// of the settings, since each branch sends them one step at a time.
				bError = true;
				MessageBox.Show(OSC.Decode(3006));
				success = false;
			}
			finally
			{
				cSerial.Close();
				AllEnabled(true);
				// Type 0 gets its own success text and every other type shares one.
				if (sender != null && success)
				{
					MessageBox.Show((Firmware_type == 0) ? OSC.Decode(3108) : OSC.Decode(3040));
				}
			}
		}
	}
}
