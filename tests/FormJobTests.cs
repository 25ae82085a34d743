/*
 * Covers two form jobs that run without any device. The first is RD mode, turned on by clicks on
 * the character-set and code-page labels. The second is the font-colour picker, whose pick shows
 * in its box and whose saved custom colours still load in a fresh form.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace VFD_Setup.Tests
{
    /// <summary>
    /// Jobs of the form itself that need no display: the hidden RD mode and the colour pickers.
    /// </summary>
    public class FormJobTests
    {
        [Fact]
        public void TenClicksOnEachBasicLabelThenOneMoreTurnRdModeOn()
        {
            using (Form1 f = new Form1(""))
            {
                Label charset = Ui.Find<Label>(f, "LB_Basic03"), codepage = Ui.Find<Label>(f, "LB_Basic04");
                MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
                // Ten clicks on LB_Basic03 and then ten on LB_Basic04 are not enough on their own.
                // The eleventh click on LB_Basic04 turns RDmode on and ends the title with _RD.
                for (int i = 0; i < 10; i++) Ui.Raise(charset, "OnMouseClick", click);
                for (int i = 0; i < 10; i++) Ui.Raise(codepage, "OnMouseClick", click);
                Assert.False(f.RDmode);
                Ui.Raise(codepage, "OnMouseClick", click);
                Assert.True(f.RDmode);
                Assert.EndsWith("_RD", f.Text);
            }
        }

        [Fact]
        public void PickedFontColourShowsAndTheSavedColourListStillLoads()
        {
            using (Form1 f = new Form1(""))
            using (Dialogs dialogs = new Dialogs(f))
            {
                f.Show();
                // The queued colour is what the colour dialog returns when the picture box is
                // clicked.
                dialogs.Colors.Enqueue(Color.Red);
                Ui.Raise(Ui.Find<PictureBox>(f, "FontColor_pbox"), "OnClick");
                Assert.Equal(Color.Red.ToArgb(), Ui.Find<PictureBox>(f, "FontColor_pbox").BackColor.ToArgb());
            }
            using (Form1 again = new Form1(""))
            {
                again.Show();
                // A second form must still load customFTColorarry after the first saved a pick. It
                // has 16 entries, matching the colour dialog's custom-colour slots.
                Assert.Equal(16, Ui.Find<int[]>(again, "customFTColorarry").Length);
            }
        }
    }
}
