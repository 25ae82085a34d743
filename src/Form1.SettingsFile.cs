/*
 * Switches tabs from a row of buttons and saves or loads the current device settings as a text
 * file with the .isp extension. Saving writes a comma-separated header line, then optional lines
 * whose presence depends on firmware type, model name, RDmode and the selected model. Each of
 * those lines starts with a tag or uses '#' between list groups. Loading reads the whole file and
 * passes the text to test2set, with controls disabled while it runs. A call with a null sender
 * silently reloads the path last stored in Settingfile.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Management;
using System.Security.Cryptography;

namespace VFD_Setup
{
    public partial class Form1 : Form
    {
        private void Bt_Basic_Click(object sender, EventArgs e)
        {
            // The array order sets the tab index for each button, so Bt_Basic opens tab 0 and
            // Bt_tdGraphic opens tab 8.
            Button[] OCXbt = { Bt_Basic, Bt_Msg01, Bt_Msg02, Bt_Text, Bt_ISP, Bt_Graphic, Bt_aSet, Bt_CMD, Bt_tdGraphic };
            foreach (Button bt in OCXbt)
                if (sender.Equals(bt)) tabControl1.SelectedIndex = Array.IndexOf(OCXbt, bt);
            // The baud combo is usable only from tab 4 onward, which is Bt_ISP and every button
            // after it.
            Baudselect_CB.Enabled = (tabControl1.SelectedIndex > 3);
        }

        private void Save_Bt_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "ISP檔(*.isp)|*.isp";
            dlg.Title = "ISP檔儲存";
            dlg.ShowDialog();
            // A cancelled dialog leaves FileName empty, so nothing is written.
            if (dlg.FileName.Length > 0)
            {
                // An empty name box is filled with the selected model, so the header and the later
                // list lines always carry a name.
                textBox05.Text = (textBox05.Text == "") ? Model_CB.SelectedItem.ToString() : textBox05.Text;
                System.IO.StreamWriter sw1 = new System.IO.StreamWriter(dlg.FileName);
                // Header field order is firmware type, name, six combo indices, two Y/N scroll
                // flags, then the seventh combo index.
                sw1.WriteLine(Firmware_type.ToString() +","+ textBox05.Text +","+ CB_Basic01.SelectedIndex.ToString() +"," + CB_Basic02.SelectedIndex.ToString() +","+ CB_Basic03.SelectedIndex.ToString() +"," + CB_Basic04.SelectedIndex.ToString() +"," + CB_Basic05.SelectedIndex.ToString() +"," + CB_Basic06.SelectedIndex.ToString() +"," + (Scroll_CK1.Checked ? "Y,":"N,") + (Scroll_CK2.Checked?"Y":"N") +"," + CB_Basic07.SelectedIndex.ToString());

                // Firmware type 12 writes no message lines, so every later line sits two lines
                // earlier in the file.
                if (Firmware_type != 12)
                {
                    sw1.WriteLine(TX_Msg01.Text);
                    sw1.WriteLine(TX_Msg02.Text);
                }
                if (Firmware_type == 9 || Firmware_type == 10 || textBox05.Text.Contains("EXT") || textBox05.Text.Contains("RC2") )
                {
                    int cnt = sBaudRateList.Length;
                    // Join with a count takes the first cnt entries, so an entry is dropped from
                    // the end of the list. With eight entries and one containing 1000k, the first
                    // seven are written.
                    foreach (string ss in sBaudRateList) if(ss.Contains("1000k")) cnt--;
                 
                    sw1.WriteLine("SetComboList#" + String.Join(",", sBaudRateList,0, cnt) + "#" + String.Join(",", sScreenModeList) + "#" + string.Join(",", sInterCharList) + "#" + string.Join(",", sCodePageList) + "#" + string.Join(",", sCommandModeList)+ "#" + string.Join(",", sStandbyMode)+ "#" + string.Join(",", sUpsideDown));
                    // This second line also starts with SetComboList but holds the name and index
                    // lists, unlike the SelectedIndex line written in the other branch.
                    sw1.WriteLine("SetComboList#" + textBox05.Text + "#" + DeviceToolkit.aInt2String(",", iBaudRateList) + "#" + DeviceToolkit.aInt2String(",", iInterCharList) + "#" + DeviceToolkit.aInt2String(",", iCodePageList) + "#" + DeviceToolkit.aInt2String(",", iCommandModeList) + "#" + DeviceToolkit.aInt2String(",", iUpsideDown));
                }
                else
                {
                    sw1.WriteLine("SetComboList#" + string.Join(",", sBaudRateList) + "#" + string.Join(",", sScreenModeList) + "#" + string.Join(",", sInterCharList) + "#" + string.Join(",", sCodePageList) + "#" + string.Join(",", sCommandModeList) + "#" + string.Join(",", sStandbyMode)+ "#" + string.Join(",", sUpsideDown));
                    sw1.WriteLine("SelectedIndex#" + DeviceToolkit.aInt2String(",", iBaudRateList) + "#" + DeviceToolkit.aInt2String(",", iScreenModeList) + "#" + DeviceToolkit.aInt2String(",", iInterCharList) + "#" + DeviceToolkit.aInt2String(",", iCodePageList) + "#" + DeviceToolkit.aInt2String(",", iCommandModeList));
                }

                if (RDmode)
                {
                    sw1.WriteLine("ADVANCED_S_UP," + (checkBox01.Checked ? "Y," : "N,") + textBox01.Text + "," + (checkBox02.Checked ? "Y," : "N,") + textBox02.Text + "," + (checkBox03.Checked ? "Y," : "N,") + textBox03.Text + "," + (checkBox05.Checked ? "Y," : "N,") + textBox05.Text +"," + (checkBox08.Checked ? "Y," : "N,") + textBox08.Text);
                    CheckBox[] Cb = { CK_SP01, CK_SP02, CK_SP03, CK_SP04, CK_SP05, CK_SP06, CK_SP07, CK_SP08 };
                    // The loop runs to bAdvSet00.Length while Cb holds eight boxes, so that array
                    // must not be longer than eight.
                    for (int i = 0; i < bAdvSet00.Length; i++)
                    {
                        bAdvSet00[i] = Cb[i].Checked ? 1 : 0;
                        // A checked box gives 1 in the set array, and an enabled box gives 1 in
                        // the supported array.
                        bAdvSup00[i] = (Cb[i].Enabled) ? 1 : 0;
                    }
                    // All supported flags are written first, followed by all set flags.
                    sw1.WriteLine("ADVANCED_S_DOWN," + DeviceToolkit.aInt2String(",", bAdvSup00) + "," + DeviceToolkit.aInt2String(",", bAdvSet00));
                    if (Bt_Graphic.Visible)
                    {
                        string strList = string.Empty;
                        // Each graphic item is followed by a comma, including the last one.
                        for (int i = 0; i < LxB_G.Items.Count; i++) strList += LxB_G.Items[i].ToString() + ",";
                        sw1.Write("GRAPHIC," + (CK_MsgLogo.Checked ? "Y," : "N,") + TX_Gsec.Text +","+ strList);
                    }
                }
                // Only these four models save the four-message scroll line.
                if (Model_CB.SelectedItem.ToString() == "2030A" || Model_CB.SelectedItem.ToString() == "3020A" || Model_CB.SelectedItem.ToString() == "4020A" || Model_CB.SelectedItem.ToString() == "RXB17") 
                {
                    sw1.WriteLine("CHECK_SCROLL," + (Scroll4_CK1.Checked ? "Y,": "N,") + (Scroll4_CK2.Checked ? "Y,": "N,") + (Scroll4_CK3.Checked ? "Y,": "N,") + (Scroll4_CK4.Checked ? "Y," : "N,") + TX_Msg4_01.Text +","+ TX_Msg4_02.Text + ","+ TX_Msg4_03.Text + "," + TX_Msg4_04.Text);
                }
                if (Model_CB.SelectedItem.ToString() == "RXB17")
                {
                    if (mediaList.Items.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        for (int i = 0; i < mediaList.Items.Count; i++)
                        {
                            string rowData = $"{mediaList.Items[i].SubItems[0].Text},{mediaList.Items[i].SubItems[1].Text},{mediaList.Items[i].SubItems[2].Text},{mediaList.Items[i].SubItems[3].Text}";
                            sb.Append(rowData);
                            // Rows are flattened into one list of four fields each, with no comma
                            // after the last field, so two rows give eight fields.
                            if (i != mediaList.Items.Count-1) sb.Append(",");
                        }
                        sw1.WriteLine("Media_Files,"+ sb.ToString());
                    }
                }
                sw1.Close();
            }
        }
        private void Load_Bt_Click(object sender, EventArgs e)
        {
            // A null sender marks a programmatic reload of Settingfile with no dialog.
            if (sender != null)
            {
                OpenFileDialog openFileDialog1 = new OpenFileDialog();
                openFileDialog1.InitialDirectory = Application.StartupPath;
                openFileDialog1.Filter = "ISP檔(*.isp)|*.isp";
                openFileDialog1.Title = "載入設定檔";
                openFileDialog1.ShowDialog();
                if (openFileDialog1.FileName.Length > 0)
                {
                    // Controls stay disabled while the text is applied and are re-enabled after.
                    AllEnabled(false);
                    bDownload = false;
                    string strList = System.IO.File.ReadAllText(openFileDialog1.FileName);
                    // test2set receives the whole file text and an empty second argument. A false
                    // return shows the error message.
                    if (!test2set(strList, ""))
                        MessageBox.Show("Setting file read Error.");
                    // The path is stored even when parsing fails, so a later silent reload uses
                    // this same file.
                    Settingfile = openFileDialog1.FileName;
                    AllEnabled(true);
                }
            }
            else
            {
                // Any error in the silent reload, such as a missing file, gives the same message
                // as a file that fails to parse, and the controls are enabled again.
                try
                {
                    AllEnabled(false);
                    bDownload = false;
                    string strList = System.IO.File.ReadAllText(Settingfile);
                    if (!test2set(strList, ""))
                        MessageBox.Show("Setting file read Error.");
                }
                catch
                {
                    MessageBox.Show("Setting file read Error.");
                }
                finally
                {
                    // Running this in finally re-enables the controls whether the reload
                    // succeeded, failed to parse, or threw.
                    AllEnabled(true);
                }
            }
        }
    }


}
