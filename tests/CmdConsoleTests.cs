using System.Linq;
using System.Windows.Forms;
using Display;
using Xunit;

namespace VFD_Setup.Tests
{
    /// <summary>
    /// The CMD tab (RD mode): hex and text commands to the display, the reply log, repeat and its
    /// pause from the menu.
    /// </summary>
    public class CmdConsoleTests
    {
        [Fact]
        public void CommandsGoOutByButtonEnterAndTextModeAndTheRepliesAreLogged()
        {
            using (DisplayStandIn dev = new DisplayStandIn("type0") { Quiet = true })
            using (Form1 f = new Form1(""))
            using (Dialogs d = new Dialogs(f))
            {
                // RD mode is what lets the CMD tab be shown, and it is set before the form is
                // first shown.
                f.RDmode = true;
                f.Show();
                Ui.Find<CheckBox>(f, "Ethernet_Check").Checked = true;
                Ui.Find<ComboBox>(f, "COMselect_CB").Text = "TCP:127.0.0.1:" + dev.StartTcp() + " display";
                Ui.Click(f, "Bt_CMD");
                TextBox cmd = Ui.Find<TextBox>(f, "TX_CMD");
                TextBox log = Ui.Find<TextBox>(f, "Record_TX");

                // Typed as hex and sent by the button, the log then gets a '>> ' line with the hex
                // sent and a '<< ' line with the reply in hex.
                cmd.Text = "1D4901";
                Ui.Click(f, "SendCmd_Bt");
                string vid;
                // The expected reply is the device's VID as ASCII bytes turned into hex, read
                // while dev.Sync is held.
                lock (dev.Sync) vid = DisplayStandIn.Hex(System.Text.Encoding.ASCII.GetBytes(dev.State.Vid));
                Assert.Contains(">> 1D4901", log.Text);
                Assert.Contains("<< " + vid, log.Text);

                cmd.Text = "1D4902";
                // Enter in TX_CMD sends the same way as the button, so 1D4902 must reach the
                // device as exactly one GetPID frame.
                Ui.Raise(cmd, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                Assert.Single(dev.Frames("GetPID"));

                // The code-page box as it starts names no code page the system has: 437 is used.
                Ui.Find<CheckBox>(f, "CK_TEXTmode").Checked = true;
                // With CK_TEXTmode ticked the text is sent as characters rather than parsed as
                // hex: Hello arrives as 48 65 6C 6C 6F.
                cmd.Text = "Hello";
                Ui.Click(f, "SendCmd_Bt");
                Assert.Single(d.Messages, m => m.Contains("437"));
                Assert.Contains(dev.Log, r => r.Rx.SequenceEqual(new byte[] { 0x48, 0x65, 0x6C, 0x6C, 0x6F }));

                // With a code page typed in, plain ASCII letters still go out unchanged: AB
                // arrives as 41 42.
                Ui.Find<TextBox>(f, "Codepage_num").Text = "437";
                cmd.Text = "AB";
                Ui.Click(f, "SendCmd_Bt");
                Assert.Contains(dev.Log, r => r.Rx.SequenceEqual(new byte[] { 0x41, 0x42 }));
            }
        }
        [Fact]
        public void RepeatResendsAtItsIntervalUntilPausedFromTheMenu()
        {
            using (DisplayStandIn dev = new DisplayStandIn("type0") { Quiet = true })
            using (Form1 f = new Form1(""))
            using (new Dialogs(f))
            using (Timer pause = new Timer { Interval = 1500 })
            {
                f.RDmode = true;
                f.Show();
                Ui.Find<CheckBox>(f, "Ethernet_Check").Checked = true;
                Ui.Find<ComboBox>(f, "COMselect_CB").Text = "TCP:127.0.0.1:" + dev.StartTcp() + " display";
                Ui.Click(f, "Bt_CMD");
                Ui.Find<TextBox>(f, "TX_CMD").Text = "1B40";
                Ui.Find<CheckBox>(f, "CK_Repeatmode").Checked = true;
                // The repeat interval is set to 100 before the send starts. 1B40 reaches the
                // device as a Reset frame.
                Ui.Find<TextBox>(f, "RepeatSpeed_num").Text = "100";
                ToolStripMenuItem menu = Ui.Find<ToolStripMenuItem>(f, "TSMI_Pause");
                Assert.True(menu.Visible);
                pause.Tick += (s, e) => { pause.Stop(); menu.PerformClick(); };
                pause.Start();
                // Because the asserts right after this call expect the pause to have happened
                // already, the repeat must run inside this click.
                Ui.Click(f, "SendCmd_Bt");
                Assert.False(Ui.Find<CheckBox>(f, "CK_Repeatmode").Checked);
                Assert.False(menu.Visible);
                // Between 2 and 20 Reset frames bounds the resends made in the time before the
                // pause.
                Assert.InRange(dev.Frames("Reset").Count, 2, 20);
            }
        }
    }
}
