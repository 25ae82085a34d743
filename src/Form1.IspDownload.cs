/*
 * Flashes firmware (ISP) images to the connected display over a serial port and loads LM730 code
 * pages, all from button handlers on the UI thread. DownISP_Bt_Click reads the chosen file and
 * picks a model from its length, from byte signatures found with byteArrayIndexOf, and from
 * Firmware_type. It then runs that model's update routine and, for some models, sends follow-up
 * settings. Both download handlers disable the form with AllEnabled(false) and re-enable it in a
 * finally block. They call Application.DoEvents so the label and progress bar repaint while the
 * work blocks the UI thread.
 */
using FFmpeg.NET;
using System;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using VFD_Setup.Properties;


namespace VFD_Setup
{
    public partial class Form1 : Form
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string Hex2String(TextBox[] Msg, bool scroll = false)
		{
			// Joins the hex text of 20 boxes, or 40 when scroll is set, then decodes the joined
			// hex with one encoding. A box with a non-hex character is replaced by the code for a
			// space, "20" when iMsgL is 2 and "0020" otherwise. The replacement is also written
			// back into that box. An empty box passes the check and is padded to iMsgL.
			string text = string.Empty;
			int count = scroll ? 40 : 20;
			for (int i = 0; i < count; i++)
			{
				bool isHex = true;
				for (int j = 0; j < Msg[i].Text.Length; j = checked(j + 1))
				{
					if (!Uri.IsHexDigit(Msg[i].Text[j]))
					{
						isHex = false;
					}
				}
				if (isHex)
				{
					Msg[i].Text = Msg[i].Text.PadRight(iMsgL);
				}
				else
				{
					Msg[i].Text = ((iMsgL != 2) ? "0020" : "20");
				}
				text += Msg[i].Text;
			}
			// With two hex digits per character, the bytes are read in code page acp; otherwise
			// they are read as big-endian UTF-16.
			Encoding encoding = (iMsgL != 2) ? Encoding.BigEndianUnicode : Encoding.GetEncoding(acp);
			return encoding.GetString(DeviceToolkit.ToByteArray(text));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadISP_Bt_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog
			{
				Filter = "ISP Files(*.ISP)|*.ISP",
				Title = "Load .ISP file"
			};
			// The dialog opens in ISP_FILES\<model> when that folder exists, otherwise in
			// ISP_FILES, otherwise in the dialog's default folder. A textBox05 value of "LD960"
			// overrides the combo-box model.
			if (Directory.Exists(Application.StartupPath + "\\ISP_FILES"))
			{
				string filePath = (textBox05.Text == "LD960") ? "LD960" : Model_CB.SelectedItem.ToString();
				if (Directory.Exists(Application.StartupPath + "\\ISP_FILES\\" + filePath))
				{
					openFileDialog.InitialDirectory = Application.StartupPath + "\\ISP_FILES\\" + filePath;
				}
				else
				{
					openFileDialog.InitialDirectory = Application.StartupPath + "\\ISP_FILES";
				}
			}
			openFileDialog.ShowDialog();
			// FileName stays empty when the dialog is cancelled, so the path box keeps its
			// previous value.
			if (openFileDialog.FileName.Length > 0)
			{
				textBox9.Text = openFileDialog.FileName;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int byteArrayIndexOf(byte[] input, byte[] byte_match, int offset)
		{
			// num is the count of start positions where the pattern still fits: a 10-byte input
			// and a 3-byte pattern give starts 0 to 7, so num is 8.
			int num = checked(input.Length - byte_match.Length + 1);
			checked
			{
				// Plain left-to-right search from offset. It returns the first start index where
				// every pattern byte matches, or -1 if none does.
				for (int i = offset; i < num; i++)
				{
					bool match = true;
					int j = 0;
					while (true)
					{
						if (j >= byte_match.Length)
						{
							break;
						}
						if (input[i + j] != byte_match[j])
						{
							match = false;
							break;
						}
						j++;
					}
					if (match)
					{
						return i;
					}
				}
				return -1;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DownISP_Bt_Click(object sender, EventArgs e)
		{
			byte[] array = new byte[131072];
			byte[] array2 = new byte[131072];
			byte[] array3 = null;
			try
			{
				if (File.Exists(textBox9.Text))
				{
					// A null sender marks a call from code. That call skips this confirmation and
					// the completion message at the end.
					if (sender == null || MessageBox.Show("請務必先確認ISP選擇正確性! 是否繼續執行下載作業?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
					{
						FUprogressBar.Value = 0;
						AllEnabled(false);
						FileStream fileStream = new FileStream(textBox9.Text, FileMode.Open, FileAccess.Read);
						array3 = new byte[fileStream.Length];
						fileStream.Read(array3, 0, (int)fileStream.Length);
						fileStream.Close();
						string text = string.Empty;
						bool flag = true;
						bool flag2 = true;
						// The model is chosen from the file length first. Only files of 524288
						// bytes or fewer that are not 262144 or 524288 bytes long fall through to
						// the signature searches.
						if(array3.Length == 262144)
						{
							text = "TD620";
							ChangeModel("TD620");
						}
						else if(array3.Length == 524288)
						{
							if(Firmware_type == 12)
							{
								text = "IFD920";
							}
							else
							{
								text = "LCM960";
								ChangeModel("LCM960");
							}
						}
						else if(array3.Length > 524288)
						{
							text = "TD820";
						}
						else
						{
							byte[] byte_match = new byte[6] {95, 76, 77, 57, 51, 48};
							byte[] byte_match2 = new byte[5] { 76, 77, 55, 51, 48 };
							byte[] byte_match3 = new byte[5] { 76, 77, 50, 57, 51 };
							byte[] byte_match4 = new byte[8] { 70, 105, 114, 109, 119, 97, 114, 101 };
							// A Firmware_type of 9 selects this branch whatever the file holds.
							if (Firmware_type == 9 || byteArrayIndexOf(array3, byte_match, 0) > 0)
							{
								text = "LM930";
								if (array3.Length == 131072)
								{
									for (int i = 0; i < byte_match4.Length; i = unchecked(i + 1))
									{
										// An LM930 image must carry the 8-byte marker at offset
										// 10240 before anything is copied or flashed.
										flag2 = (array3[unchecked(10240 + i)] == byte_match4[i]);
										if (!flag2)
										{
											break;
										}
									}
									if (flag2)
									{
										string s = "";
										byte[] array4 = new byte[16];
										for (int j = 0; j < 16; j = unchecked(j + 1))
										{
											// The 16 bytes at 10240 + 11 hold the version text.
											// Nulls and quote characters are stripped before it is
											// parsed as an integer.
											array4[j] = array3[unchecked(10240 + j + 11)];
										}
										s = Encoding.UTF8.GetString(array4).Replace("\0", "").Replace("\"", "");
										int version = DeviceToolkit.ToInt(s);
										for (int k = 0; k < array3.Length; k = unchecked(k + 1))
										{
											array[k] = array3[k];
										}
										// An image older than 20503 is swapped for the embedded
										// 20503 image only if the device answers the 3-byte query
										// within 800 ms at 9600 baud. If the port cannot open or
										// the query throws, the handler returns and only the
										// finally block runs.
										if (version < 20503)
										{
											CSerial cSerial = new CSerial();
											byte[] versionCmd = new byte[3] { 29, 73, 246 };
											byte[] reply = new byte[12];
											try
											{
												string portName = COMselect_CB.Text.Substring(0, COMselect_CB.Text.IndexOf(' '));
												if (!cSerial.Open(portName, 9600))
												{
													return;
												}
												cSerial.ClearComPortBuff();
												cSerial.SendData(versionCmd, sendByte: false);
												int count = cSerial.ReadData(ref reply, reply.Length, 800);
												cSerial.Close();
												if (count > 0)
												{
													array = Properties.Resources.LM730_LM930_Ver20503;
												}
											}
											catch
											{
												return;
											}
										}
										else if (version == 20503)
										{
											array = Properties.Resources.LM730_LM930_Ver20503;
										}
									}
								}
								else
								{
									MessageBox.Show("韌體版本不符合");
									bError = true;
								}
							}
							else if (Firmware_type == 10 || byteArrayIndexOf(array3, byte_match2, 0) > 0)
							{
								text = "LM730";
								if (array3.Length == 131072)
								{
									for (int l = 0; l < byte_match4.Length; l = unchecked(l + 1))
									{
										flag2 = (array3[unchecked(10240 + l)] == byte_match4[l]);
										if (!flag2)
										{
											break;
										}
									}
									if (flag2)
									{
										for (int m = 0; m < array3.Length; m = unchecked(m + 1))
										{
											array2[m] = array3[m];
										}
									}
								}
							}
							else if (byteArrayIndexOf(array3, byte_match3, 0) > 0)
							{
								text = "LM293";
								// Only a 32768-byte file is copied into array2 here.
								if (array3.Length == 32768)
								{
									for (int i = 0; i < array3.Length; i = unchecked(i + 1))
									{
										array2[i] = array3[i];
									}
								}
							}
							else
							{
								byte[] array5 = new byte[16]
								{
									194,
									179,
									194,
									180,
									117,
									144,
									25,
									117,
									152,
									80,
									144,
									0,
									0,
									117,
									168,
									0
								};
								int num2 = 0;
								while (true)
								{
									if (num2 >= array5.Length)
									{
										break;
									}
									// Compares 16 bytes at offset 64512 with the fixed signature.
									// A match means LMD960; any mismatch means LD960.
									flag = (array3[num2 + 64512] == array5[num2]);
									if (!flag)
									{
										break;
									}
									num2++;
								}
								if (flag)
								{
									text = "LMD960";
									ChangeModel("LMD960");
								}
								else
								{
									text = "LD960";
									ChangeModel("LD960");
								}
							}
						}
						// Reset because the signature loop above may have left flag false.
						flag = true;
						byte[] CP_bytes = new byte[10];
						int code = 0;

						if (text == "LM293")
						{
							flag = UpdateLM293(array3);
						}
						else if (text == "TD620")
						{
							flag = UpdateTD620(array3);
						}
						else if (text == "LM930")
						{
							// A file of another length or without the marker left the buffer empty,
							// so it is not flashed and the update counts as failed.
							flag = array3.Length == 131072 && flag2 && UpdateLM930(array);
						}
						else if (text == "LM730")
						{
							flag = array3.Length == 131072 && flag2 && UpdateLM730(array2);
						}
						else if (text == "IFD920")
						{
							flag = UpdateLCM960(array3);
						}
						else if (text == "LCM960")
						{
							flag = UpdateLCM960(array3);
							bool found = false;
							// Searches the first half of the image for the 3-byte tag. It then
							// looks 15 to 79 bytes past the tag for four consecutive bytes in
							// 48–57, the ASCII digits. The 10 bytes from that spot are taken as a
							// number.
							for (int j = 0; j < array3.Length / 2; j++)
							{
								if (array3[j] == 80 && array3[j + 1] == 73 && array3[j + 2] == 68)
								{
									for (int k = 15; k < 80; k++)
									{
										if (array3[j + k] >= 48 && array3[j + k] <= 57 && array3[j + k + 1] >= 48 && array3[j + k + 1] <= 57 && array3[j + k + 2] >= 48 && array3[j + k + 2] <= 57 && array3[j + k + 3] >= 48 && array3[j + k + 3] <= 57)
										{
											for (int n = 0; n < 10; n++)
											{
												CP_bytes[n] = array3[j + k + n];
											}
											found = true;
											break;
										}
									}
								}
								if (found)
								{
									break;
								}
							}
							// code stays 4 unless the number lies strictly between 15800 and
							// 117000. For example, 20000 clears it to 0, and 120000 leaves it at
							// 4. Only code 0 leads on to the advanced-settings step.
							code = 4;
							int num9 = DeviceToolkit.ToInt(CP_bytes);
							if (num9 > 15800 && num9 < 117000)
							{
								code = 0;
							}
							// After a successful flash, the handler waits 6 s for the device to
							// restart and re-reads baud and firmware. The advanced-settings file
							// is sent only when the device then reports Firmware_type 0 and
							// badvError is set.
							if (flag && code == 0)
							{
								Thread.Sleep(6000);
								if (CKBuad_Firmware(false) != -1 && Firmware_type == 0 && badvError)
								{
									string advSet_path = Down_advSetFilesPath + "\\" + text + "_advSet-v4.5.txt";
									Down_advSet(advSet_path);
								}
							}
						}
						else if (text == "LD960")
						{
							for (int i = 0; i < 10; i++)
							{
								// The 10 bytes at offset 58860 are parsed as a number that chooses
								// the update path below.
								CP_bytes[i] = array3[58860 + i];
							}
							// A number above 100 at that offset sets code to 5: a type-5 display
							// then takes the V2 update, and no advanced settings are sent.
							code = ((DeviceToolkit.ToInt(CP_bytes) > 100) ? 5 : 0);
							if (Firmware_type == 0)
							{
								flag = UpdateLD960(array3);
							}
							else if (Firmware_type == 5 && code == 0)
							{
								// Switches the device into its V3 bootloader first. The progress
								// bar and label are reset and the handler waits 1.5 s before the
								// normal LD960 update.
								flag = JumpToLD960_V3();
								if (flag)
								{
									sStatus = "V3 boot";
									label10.Text = "Downloading firmware... " + sStatus;
									FUprogressBar.Value = 0;
									Application.DoEvents();
									Thread.Sleep(1500);
									flag = UpdateLD960(array3);
								}
								sStatus = string.Empty;
							}
							else if (Firmware_type == 5)
								flag = UpdateLD960_V2(array3);
							if (flag && code == 0)
							{
								Thread.Sleep(6000);
								if (CKBuad_Firmware(false) != -1 && Firmware_type == 0 && badvError)
								{
									string advSet_path2 = Down_advSetFilesPath + "\\" + text + "_advSet-v1.1.txt";
									Down_advSet(advSet_path2);
								}
							}
						}
						else if (text == "TD820")
						{
							flag = UpdateTD820(array3);
						}
						else
						{
							// Among the model names set above, only LMD960 reaches this branch. It
							// is flashed with UpdateLD220, after a 1 s pause when Firmware_type is
							// 6.
							if (Firmware_type == 6)
								Thread.Sleep(1000);
							flag = UpdateLD220(array3);
						}
						if (flag)
						{
							// With auto-download checked, a successful flash is followed, 3 s
							// later, by the CW download and, 1.5 s after that, the font download.
							// Both are called with a null sender.
							if (CK_Auto_C_F.Checked)
							{
								Thread.Sleep(3000);
								DownCW_Bt_Click(null, null);
								Thread.Sleep(1500);
								DownFont_Bt_Click(null, null);
							}
							if (sender != null)
							{
								MessageBox.Show("ISP下載完成");
							}
						}
						else
						{
							bError = true;
							MessageBox.Show("ISP更新未完成! ISP與產品不匹配或是已在更新模式下(請Power Off/On)，請更換ISP再重試");
						}
					}
				}
				else
				{
					bError = true;
					MessageBox.Show("ISP檔不存在!!");
				}
			}
			finally
			{
				array3 = null;
				GC.Collect();
				// Runs on every exit, including the early returns in the LM930 query. It drops the
				// file buffer, resets the progress display and re-enables the controls.
				FUprogressBar.Value = (FUprogressBar.Minimum = 0);
				label10.Text = "";
				AllEnabled(true);
				Application.DoEvents();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DownLM730CP_Bt_Click(object sender, EventArgs e)
		{
			bool flag = false;
			byte[] array = Properties.Resources.Codepage_107;
			byte[] lCM_Unicode_16x = Properties.Resources.LCM_Unicode_16x16_110;
			// Image layout: 2048 header bytes, then five 4096-byte glyph pages, for 2048 + 5 ×
			// 4096 = 22528 bytes. This is exactly 88 blocks of 256.
			byte[] array2 = new byte[22528];
			byte[] array3 = new byte[1];
			CSerial cSerial = new CSerial();
			// The port name is the text before the first space; an entry without one, such as
			// "Auto", is taken whole and fails to open.
			string portName = COMselect_CB.Text.Split(' ')[0];
			try
			{
				AllEnabled(false);
				byte b = 0;
				double percent = 0.0;
				for (int i = 0; i < 5; i++)
				{
					ComboBox comboBox = GB_LM730.Controls.Find("CP" + i.ToString(), searchAllChildren: true)[0] as ComboBox;
					int selectedIndex = comboBox.SelectedIndex;
					// Each code page entry in the resource is 512 bytes. The 32 bytes at +256 go
					// into header slot i at 32 × i.
					Array.Copy(array, selectedIndex * 512 + 256, array2, 32 * i, 32);
					if (i == 4)
					{
						// In bytes 3 to 31 of its header slot, slot 4 has every 10 changed to 11.
						// Slots 0 to 3 have every 11 changed to 10.
						for (int j = 3; j < 32; j++)
						{
							if (array2[32 * i + j] == 10)
							{
								array2[32 * i + j] = 11;
							}
						}
					}
					else
					{
						for (int k = 3; k < 32; k++)
						{
							if (array2[32 * i + k] == 11)
							{
								array2[32 * i + k] = 10;
							}
						}
					}
					for (int l = 0; l < 128; l++)
					{
						// The first 256 bytes of the entry are 128 big-endian character codes.
						// Each code picks a 32-byte 16x16 glyph at code × 32 in the font resource.
						// For example, i = 1 and l = 3 put that glyph at 2048 + 4096 + 96 = 6240.
						int offset = l * 2 + selectedIndex * 512;
						ushort charCode = (ushort)(array[offset] * 256 + array[offset + 1]);
						Array.Copy(lCM_Unicode_16x, charCode * 32, array2, 2048 + 4096 * i + l * 32, 32);
					}
				}
				cSerial.Open(portName, DeviceToolkit.ToInt(Baudselect_CB.Text));
				// Starts the transfer only if the firmware-version query is answered with 170.
				// Otherwise flag marks the run as failed.
				if (cSerial.Check_return(DeviceToolkit.ToByteArray(CMD.GetFWver_LM930), 170, 1))
				{
					b = 0;
					percent = 0.0;
					FUprogressBar.Maximum = 88;
					FUprogressBar.Value = (FUprogressBar.Minimum = 0);
					for (int m = 0; m < 88; m++)
					{
						cSerial.ComPortWrite(array2, m * 256, 256);
						// Each 256-byte block needs a one-byte reply. A reply of 170 continues,
						// 187 ends the transfer early as done, and any other value marks failure.
						b = cSerial.ReadByte(1, 1000, 0)[0];
						if (b == 187)
						{
							break;
						}
						if (b != 170)
						{
							flag = true;
							break;
						}
						FUprogressBar.Value++;
						// The percentage uses integer arithmetic: after 44 of 88 blocks it is 44 ×
						// 100 / 88 = 50.
						percent = FUprogressBar.Value * 100 / FUprogressBar.Maximum;
						label10.Text = "Downloading codepage... " + percent.ToString() + "%" + sStatus;
						Console.WriteLine(percent);
						Application.DoEvents();
					}
					cSerial.SendData(CMD.ReStart_R, sendByte: false);
					cSerial.Close();
					// After the restart, the handler waits 2.5 s before reopening the port and
					// reading the 257-byte settings block.
					Thread.Sleep(2500);
					cSerial.Open(portName, DeviceToolkit.ToInt(Baudselect_CB.Text));
					cSerial.SendData(CMD.GetSetting_LM930, sendByte: false);
					byte[] array4 = new byte[257];
					if (cSerial.ReadData(ref array4, array4.Length, 2000) < 257)
					{
						throw new Exception("Fail to download codepage!");
					}
					if (array4[1] == 34 && array4[2] == 24)
					{
						iCodePageList = null;
						ComboBox cb = new ComboBox();
						iCodePageList = CBsetting(cSerial, CMD.GetCodePagelist, cb, 11, LM930_CodePage_List[Current_CodePage_Set]);
						Console.WriteLine(cb.SelectedIndex);
						ComboBox comboBox2 = GB_LM730.Controls.Find("CP" + Current_CodePage_Set.ToString(), searchAllChildren: true)[0] as ComboBox;
						// Byte 7 of the settings block is set to the device's list index for the
						// currently selected code page slot. The block is written back from byte
						// 1, which sends 256 bytes and leaves out byte 0.
						array4[7] = (byte)(iCodePageList[Current_CodePage_Set]);
						Console.WriteLine(comboBox2.Items[Current_CodePage_Set]);
						cSerial.SendData(CMD.SetSetting_LM930, sendByte: false);
						// The settings are sent only after the device acknowledges the set command
						// within 500 ms. The second acknowledgement must arrive within 1 s.
						if (cSerial.Read(ref array3, 1, 500) > 0)
						{
							cSerial.ComPortWrite(array4, 1, 256);
							if (cSerial.Read(ref array3, 1, 1000) < 1)
							{
								throw new Exception("Fail to download codepage!");
							}
						}
						label10.Text = "Download codepage completed!!";
					}
					cSerial.SendData(CMD.ReStart_R, sendByte: false);
					cSerial.Close();
					Thread.Sleep(200);
					array2 = null;
					GC.Collect();
					Application.DoEvents();
				}
				else
				{
					flag = true;
				}
			}
			finally
			{
				array2 = null;
				GC.Collect();
				cSerial.Close();
				FUprogressBar.Value = 0;
				sStatus = string.Empty;
				AllEnabled(true);
				Application.DoEvents();
				// The failure message is shown only after the port is closed and the controls are
				// re-enabled.
				if (flag)
				{
					bError = true;
					MessageBox.Show("Fail to download code page!!");
				}
			}
		}

		public string[] LM930_CodePage_Down_List
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Write-only. It stores the list that DownLM730CP indexes by Current_CodePage_Set
				// when it looks up the device's code page list.
				LM930_CodePage_List = value;
			}
		}
	}
}
