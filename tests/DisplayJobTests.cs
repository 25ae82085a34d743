using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Display;
using Xunit;

namespace VFD_Setup.Tests
{
    /// <summary>
    /// Read, default and test jobs against the display stand-in, through Form1 as the program
    /// builds it. Type 6 is the profile the program detects without a hidden string.
    /// </summary>
    public class DisplayJobTests
    {
        [Fact]
        public void GetReadsTheDisplayThroughThePortPickedAtStart()
        {
            // Logos kept in the Graphic folder beside the program are listed by name.
            string graphic = Path.Combine(Application.StartupPath, "Graphic");
            Directory.CreateDirectory(graphic);
            File.WriteAllBytes(Path.Combine(graphic, "logo001.bmp"), new byte[62]);
            try
            {
                using (DisplayStandIn dev = new DisplayStandIn("type6") { Quiet = true })
                {
                    dev.StartSerial("COM7", Directory.GetCurrentDirectory());
                    using (Form1 f = new Form1(""))
                    using (Dialogs dialogs = new Dialogs(f))
                    {
                        Assert.StartsWith("COM7-", Ui.Find<ComboBox>(f, "COMselect_CB").Text);
                        Ui.Click(f, "Get_Bt");
                        Assert.Empty(dialogs.Messages);
                        Assert.Equal("VFD_Driver", Ui.Find<ComboBox>(f, "Model_CB").SelectedItem);
                        Assert.Equal(new object[] { "logo001" }, Ui.Find<ListBox>(f, "LxB_G").Items.Cast<object>());
                        lock (dev.Sync)
                        {
                            Assert.Equal(dev.State.Lists[DisplayState.Baud].CurrentIndex, Ui.Find<ComboBox>(f, "CB_Basic01").SelectedIndex);
                            Assert.Equal(Encoding.ASCII.GetString(dev.State.Messages[0].Text).PadRight(20), Ui.Find<TextBox>(f, "TX_Msg01").Text);
                            Assert.Equal(dev.State.Messages[1].Scroll, Ui.Find<CheckBox>(f, "Scroll_CK2").Checked);
                        }
                    }
                }
            }
            finally
            {
                Directory.Delete(graphic, true);
            }

            // A type 12 display, which only a hidden string lets detection pick: the form is given
            // the type detection gives and reads the lists from the stand-in as Get does. Type 12
            // shows only some entries of the code-page, character-set and command-mode lists. (The
            // stand-in's entries arrive as one item here: the line marker between them is hidden.)
            using (DisplayStandIn dev = new DisplayStandIn("type12") { Quiet = true })
            using (Form1 f = new Form1(""))
            {
                CSerial serial = new CSerial();
                f.Firmware_type = 12;
                Assert.True(serial.Open("TCP:127.0.0.1:" + dev.StartTcp(), 9600));
                lock (dev.Sync)
                {
                    dev.State.Lists[DisplayState.CodePage].Current = 244;
                    dev.State.Lists[DisplayState.CommandMode].Entries.RemoveAt(0);
                }
                try
                {
                    // The current code page, 949 (code 244), is not the third entry shown.
                    ComboBox box = Ui.Find<ComboBox>(f, "CB_Basic04");
                    Assert.Equal(new[] { 244 }, (int[])Ui.Call(f, "CBsetting", serial, CMD.GetCodePagelist, box, (byte)11, "USERV1"));
                    Assert.Contains("949", (string)box.SelectedItem);
                    // A command-mode list without FLP1 leaves the box empty.
                    box = Ui.Find<ComboBox>(f, "CB_Basic05");
                    Assert.Empty((int[])Ui.Call(f, "CBsetting", serial, CMD.GetCommandModelist, box, (byte)11, "USERV1"));
                    Assert.Empty(box.Items);
                }
                finally
                {
                    serial.Close();
                }
            }
        }

        [Fact]
        public void ResetToDefaultReadsTheDisplayThenPutsTheModelsDefaultsInTheForm()
        {
            using (DisplayStandIn dev = new DisplayStandIn("type6") { Quiet = true })
            using (Form1 f = Connected(dev))
            using (Dialogs dialogs = new Dialogs(f))
            {
                Ui.Click(f, "SetDef_Bt");
                Assert.Empty(dialogs.Messages);
                Assert.NotEmpty(dev.Frames("GetSetting_HP220"));
                Assert.True(Ui.Find<CheckBox>(f, "Scroll_CK1").Checked && Ui.Find<CheckBox>(f, "Scroll_CK2").Checked);
                Assert.Equal("customer", Ui.Find<TextBox>(f, "TX_Msg01").Text.Split(',')[2].Substring(0, 8));
            }
        }

        [Fact]
        public void DroppedBatchFileRunsItsLinesOnTheDownloadButton()
        {
            string bat = Path.GetTempFileName() + ".bat";
            File.WriteAllText(bat, "B G\r\nP100\r\nB G\r\n");
            using (DisplayStandIn dev = new DisplayStandIn("type6") { Quiet = true })
            using (Form1 f = Connected(dev))
            using (Dialogs dialogs = new Dialogs(f))
            {
                Ui.Drop(f, bat);
                Button download = f.Controls.Find("MyButtonDynamic2", true).Cast<Button>().Single(b => b.Text == "Download");
                Ui.Raise(download, "OnClick");
                Assert.Equal(new[] { "Done" }, dialogs.Messages);
                // Each Get asks for the settings block twice: to detect the type and to read it.
                Assert.Equal(4, dev.Frames("GetSetting_HP220").Count);
            }
            File.Delete(bat);
        }

        /// <summary>
        /// The display on 127.0.0.1, reached in Ethernet mode by the address typed into the COM box.
        /// </summary>
        static Form1 Connected(DisplayStandIn dev)
        {
            int port = dev.StartTcp();
            Form1 f = new Form1("");
            Ui.Find<CheckBox>(f, "Ethernet_Check").Checked = true;
            Ui.Find<ComboBox>(f, "COMselect_CB").Text = "TCP:127.0.0.1:" + port + " display";
            return f;
        }

        [Fact]
        public void EthernetModeReadsTheDisplayAtTheTypedAddressAndUncheckingGivesThePortsBack()
        {
            using (DisplayStandIn dev = new DisplayStandIn("type6") { Quiet = true })
            using (Form1 f = Connected(dev))
            using (Dialogs dialogs = new Dialogs(f))
            {
                Ui.Click(f, "Get_Bt");
                Assert.Empty(dialogs.Messages);
                Assert.Equal("VFD_Driver", Ui.Find<ComboBox>(f, "Model_CB").SelectedItem);
                Ui.Find<CheckBox>(f, "Ethernet_Check").Checked = false;
                ComboBox com = Ui.Find<ComboBox>(f, "COMselect_CB");
                Assert.Equal(ComboBoxStyle.DropDownList, com.DropDownStyle);
                Assert.Equal("Auto", com.Items[com.Items.Count - 1]);
            }
        }

        [Fact]
        public void TestingTabSendsTheCodePageCharactersOnceTheListsAreRead()
        {
            string file = Path.GetTempFileName() + ".txt";
            File.WriteAllText(file, SettingsFileTests.Settings + "^*!!*^5 min^*!!*^10 min");
            using (DisplayStandIn dev = new DisplayStandIn("type6") { Quiet = true })
            using (Form1 f = Connected(dev))
            using (Dialogs dialogs = new Dialogs(f))
            {
                Ui.Click(f, "Bt_Text");
                // Before a Read, with no code page or model picked, Enter and the row/column button
                // send the text with no code-page command, and a code-page button sends its rows
                // with none. (The text's own send stops at the hidden pad, README's known limits.)
                Ui.Raise(Ui.Find<TextBox>(f, "Text_T"), "OnKeyDown", new KeyEventArgs(Keys.Enter));
                Ui.Click(f, "Bt_Text02");
                Ui.Click(f, "Bt_Codepage01");
                byte[] row = Enumerable.Range(0x80, 16).Select(b => (byte)b).ToArray();
                Assert.True(dev.WaitFor(d => d.Log.Any(r => Hex(r.Rx).Contains(Hex(row))), 2000));
                dialogs.Messages.Clear();
                dev.ClearLog();
                Ui.Drop(f, file);
                ComboBox codepage = Ui.Find<ComboBox>(f, "CB_Codepage");
                Ui.Raise(codepage, "OnDropDown");
                Assert.Equal(new[] { "437", "850" }, codepage.Items.Cast<object>().Select(o => o.ToString()));
                Ui.Click(f, "Bt_Codepage01");
                Assert.Empty(dialogs.Messages);
                Assert.Contains(dev.Log, r => Hex(r.Rx).Contains(Hex(row)));
            }
            File.Delete(file);
        }

        [Fact]
        public void RdIdentityWriteSendsAVidShorterThanFourCharactersAndEnablesTheFormAgain()
        {
            using (DisplayStandIn dev = new DisplayStandIn("type6") { Quiet = true })
            using (Form1 f = Connected(dev))
            using (Dialogs dialogs = new Dialogs(f))
            {
                Ui.Find<CheckBox>(f, "checkBox01").Checked = true;
                Ui.Find<TextBox>(f, "textBox01").Text = "483";
                Ui.Click(f, "button2");
                // The write's terminator is hidden text (key 2264), so the VID frame ends there.
                Assert.True(dev.WaitFor(d => d.State.Vid == "483", 3000));
                Assert.True(Ui.Find<Button>(f, "Get_Bt").Enabled);
            }
        }

        static string Hex(byte[] b)
        {
            return BitConverter.ToString(b);
        }
    }
}
