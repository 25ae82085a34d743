using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace VFD_Setup
{
    public partial class Form1 : Form
    {
        #region CMD tab

        /// <summary>
        /// Sends the command line as hex text, or in text mode as the text in the code page of
        /// Codepage_num (437 when the system lacks it); CK_AddString appends Codepage_String's hex.
        /// Each command and the display's reply go to Record_TX. In repeat mode it sends again every
        /// RepeatSpeed_num ms until repeat is unchecked or paused from the menu.
        /// </summary>
        private void SendCmd_Bt_Click(object sender, EventArgs e)
        {
            do
            {
                Encoding en = null;
                // A code page the system lacks falls back to 437, as on the Testing tab (Text_show).
                if (CK_TEXTmode.Checked)
                    try { en = Encoding.GetEncoding(DeviceToolkit.ToInt(Codepage_num.Text)); }
                    catch
                    {
                        MessageBox.Show("編碼頁" + Codepage_num.Text + " !!!不支持，將顯示英文437!!!");
                        en = Encoding.GetEncoding(437);
                    }
                string data = CK_TEXTmode.Checked ? BitConverter.ToString(en.GetBytes(TX_CMD.Text)).Replace("-", "") : TX_CMD.Text;
                if (CK_AddString.Checked) data += Codepage_String.Text;
                byte[] reply = Send(data, 1);
                Record_TX.AppendText(">> " + data + "\r\n<< " + BitConverter.ToString(reply).Replace("-", " ") + "\r\n");
                for (int waited = 0; CK_Repeatmode.Checked && waited < DeviceToolkit.ToInt(RepeatSpeed_num.Text); waited += 10)
                {
                    Thread.Sleep(10);
                    Application.DoEvents();
                }
            } while (CK_Repeatmode.Checked);
        }

        private void textBox10_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter sends the command line the same way as SendCmd_Bt.
            if (e.KeyValue == 13) SendCmd_Bt_Click(SendCmd_Bt, null);
        }

        private void textBox10_DoubleClick(object sender, EventArgs e)
        {
            TX_CMD.SelectAll();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            Record_TX.Clear();
        }

        private void button5_Click(object sender, EventArgs e)
        {
            // Nothing in the program shows what this button does; its caption is a hidden string.
        }

        private void button7_Click(object sender, EventArgs e)
        {
            // Nothing in the program shows what this button does; its caption is a hidden string.
        }

        private void CK_TEXTmode_CheckedChanged(object sender, EventArgs e)
        {
            Codepage_num.Visible = CK_TEXTmode.Checked;
        }

        private void CK_Repeatmode_CheckedChanged(object sender, EventArgs e)
        {
            RepeatSpeed_num.Visible = TSMI_Pause.Visible = Pause_RTM.Visible = CK_Repeatmode.Checked;
        }

        private void pauseRepeatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CK_Repeatmode.Checked = false;
        }

        #endregion
    }
}
