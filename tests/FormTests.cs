/*
 * Shows a new Form1, pumps its messages once and checks that the port box lists Auto among its
 * entries. The startup path is written to the console along the way.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace VFD_Setup.Tests
{
    public class FormTests
    {
        [Fact]
        public void MainWindowStartsAsProgramMakesIt()
        {
            Console.WriteLine("StartupPath=" + Application.StartupPath);
            using (Form1 f = new Form1(""))
            {
                f.Show();
                Application.DoEvents();
                Assert.Contains("Auto", ((ComboBox)f.Controls.Find("COMselect_CB", true)[0]).Items.Cast<object>().Select(o => o.ToString()));
            }
        }
    }
}
