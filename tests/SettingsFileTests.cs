/*
 * Drives the main form through its settings-file paths and checks the controls and saved text
 * against them. A settings file reaches the form by a drop, by Load, or by a batch file's reload,
 * and Save writes one back out. The Dialogs helper is wrapped around each form: test code queues
 * the paths its file dialogs return and reads back the messages it collected.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace VFD_Setup.Tests
{
    /// <summary>
    /// Loading a settings file (dropped on the form or picked by Load) and saving one.
    /// </summary>
    public class SettingsFileTests
    {
        /// <summary>
        /// Each group of list items is held together by ^*!!*^, and &lt;#&gt; sits between the
        /// groups.
        /// </summary>
        internal const string Settings = "0,CD5220,1,0,1,1,0,1,1,0\"\"Line one\"\"Line two<bk>"
            + "9600^*!!*^19200<#>ANSI<#>USA^*!!*^GERMAN<#>437^*!!*^850<#>FLP1<#>Off^*!!*^On";

        [Fact]
        public void DroppedSettingsFileFillsListsChoicesAndMessages()
        {
            // A .txt drop is read as settings here, and a .bat drop as a batch in the Load test.
            string file = Path.GetTempFileName() + ".txt";
            File.WriteAllText(file, Settings);
            using (Form1 f = new Form1(""))
            using (new Dialogs(f))
            {
                Ui.Drop(f, file);
                // In the first, third and sixth lists, the combo shows the list's last item.
                Assert.Equal("19200", Ui.Find<ComboBox>(f, "CB_Basic01").Text);
                Assert.Equal("GERMAN", Ui.Find<ComboBox>(f, "CB_Basic03").Text);
                Assert.Equal("On", Ui.Find<ComboBox>(f, "CB_Basic06").Text);
                // Message text boxes are padded to 20 characters.
                Assert.Equal("Line one".PadRight(20), Ui.Find<TextBox>(f, "TX_Msg01").Text);
                // The ninth and tenth header fields (1 and 0) set the two scroll boxes.
                Assert.True(Ui.Find<CheckBox>(f, "Scroll_CK1").Checked);
                Assert.False(Ui.Find<CheckBox>(f, "Scroll_CK2").Checked);
            }
            File.Delete(file);
        }

        [Fact]
        public void LoadRefusesAFileThatIsNoSettingsFile()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "not settings");
            using (Form1 f = new Form1(""))
            using (Dialogs dialogs = new Dialogs(f))
            {
                dialogs.Files.Enqueue(file);
                Ui.Click(f, "Load_Bt");
                Assert.Equal(new[] { "Setting file read Error." }, dialogs.Messages);
                // A batch's silent reload of that file once it is gone says so too, and gives the
                // controls back.
                File.Delete(file);
                string bat = Path.GetTempFileName() + ".bat";
                File.WriteAllText(bat, "B L\r\n");
                Ui.Drop(f, bat);
                // The Download button is made at run time, so it is found by name and text, not by
                // a fixed field.
                Ui.Raise(f.Controls.Find("MyButtonDynamic2", true).Cast<Button>().Single(b => b.Text == "Download"), "OnClick");
                File.Delete(bat);
                // The batch reload fails the same way as Load did, then finishes with Done.
                Assert.Equal(new[] { "Setting file read Error.", "Setting file read Error.", "Done" }, dialogs.Messages);
                Assert.True(Ui.Find<Button>(f, "Get_Bt").Enabled);
            }
        }

        [Fact]
        public void SaveWritesChoicesMessagesAndLists()
        {
            string file = Path.GetTempFileName() + ".txt";
            File.WriteAllText(file, Settings);
            // The form creates this path, since nothing exists there yet.
            string saved = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            using (Form1 f = new Form1(""))
            using (Dialogs dialogs = new Dialogs(f))
            {
                Ui.Drop(f, file);
                dialogs.Files.Enqueue(saved);
                Ui.Click(f, "Save_Bt");
            }
            string[] lines = File.ReadAllLines(saved);
            // The two scroll fields come back as Y and N, and a third field, -1, is added.
            Assert.Equal("0,CD5220,1,0,1,1,0,1,Y,N,-1", lines[0]);
            Assert.Equal(new[] { "Line one", "Line two" }, lines.Skip(1).Take(2).Select(l => l.TrimEnd()));
            // Save adds a seventh list, Normal,Upside-down, that the loaded file did not have.
            Assert.Equal("SetComboList#9600,19200#ANSI#USA,GERMAN#437,850#FLP1#Off,On#Normal,Upside-down", lines[3]);
            File.Delete(file);
            File.Delete(saved);
        }
    }
}
