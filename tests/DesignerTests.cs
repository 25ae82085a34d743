/*
 * Opens one RD-mode form and visits the Msg, Text, ISP and CMD tabs in turn, checking one visible
 * effect of each control's handler. The effects are a message line split into hex cells, a file
 * name taken from a queued file dialog, a seconds box raised from 0, a model picked by text and
 * the log cleared.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace VFD_Setup.Tests
{
    /// <summary>
    /// Each tab's controls reach the handlers the designer parts wire, in RD mode where every tab
    /// can be shown.
    /// </summary>
    public class DesignerTests
    {
        [Fact]
        public void EachTabsControlsReachTheirHandlers()
        {
            // A real temp file gives the ISP load dialog a path to return. It is deleted once the
            // form is gone.
            string isp = Path.GetTempFileName();
            using (Form1 f = new Form1(""))
            using (Dialogs dialogs = new Dialogs(f))
            {
                f.RDmode = true;
                f.Show();

                Ui.Click(f, "Bt_Msg01");
                TextBox line1 = Ui.Find<TextBox>(f, "TX_Msg01");
                line1.Text = "AB";
                // Leaving TX_Msg01 fills the per-character hex cells: 'AB' puts 42 in MsgL1_02,
                // and the cells past the text, up to MsgL1_20, hold 20, a space.
                Ui.Raise(line1, "OnLeave");
                Assert.Equal("42", Ui.Find<TextBox>(f, "MsgL1_02").Text);
                Assert.Equal("20", Ui.Find<TextBox>(f, "MsgL1_20").Text);

                Ui.Click(f, "Bt_Text");
                Ui.Click(f, "button4");
                Assert.True(Ui.Find<ComboBox>(f, "CB_InterChar").Visible);
                Assert.False(Ui.Find<ComboBox>(f, "CB_Codepage").Visible);

                Ui.Click(f, "Bt_ISP");
                // The queued path is what the file dialog opened by LoadISP_Bt returns.
                dialogs.Files.Enqueue(isp);
                Ui.Click(f, "LoadISP_Bt");
                Assert.Equal(isp, Ui.Find<TextBox>(f, "textBox9").Text);

                TextBox seconds = Ui.Find<TextBox>(f, "TX_Gsec");
                // Typing 0 leaves 1 in TX_Gsec at once, with no key or focus event raised.
                seconds.Text = "0";
                Assert.Equal("1", seconds.Text);

                // Typing a model name into textBox05 selects the matching entry of Model_CB.
                Ui.Find<TextBox>(f, "textBox05").Text = "VP550B";
                Assert.Equal("VP550B", Ui.Find<ComboBox>(f, "Model_CB").SelectedItem);

                Ui.Click(f, "Bt_CMD");
                Ui.Find<CheckBox>(f, "CK_TEXTmode").Checked = true;
                Assert.True(Ui.Find<TextBox>(f, "Codepage_num").Visible);
                TextBox log = Ui.Find<TextBox>(f, "Record_TX");
                log.Text = "old";
                Ui.Click(f, "button3");
                Assert.Equal("", log.Text);
            }
            File.Delete(isp);
        }
    }
}
