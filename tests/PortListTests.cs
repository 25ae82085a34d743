using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using VFD_Setup;
using Xunit;

namespace VFD_Setup.Tests
{
    [Collection("Form")]
    public class PortListTests
    {
        const string Device = @"SYSTEM\CurrentControlSet\Enum\USB\VID_1234&PID_5678";

        [Fact]
        public void PlugAndPlayRecordsFillTheComBoxWithOpenablePortNames()
        {
            using (RegistryKey inst = Registry.LocalMachine.CreateSubKey(Device + @"\SER00001"))
            {
                inst.SetValue("FriendlyName", "Customer display (COM7)");
                inst.CreateSubKey("Device Parameters").SetValue("PortName", "COM7");
            }
            try
            {
                Assert.Equal(new[] { "1234;5678#23" + "4&PID_$COM7-Customer display" }, OPOSReg.GetPortInf());
                using (Form1 f = new Form1(""))
                {
                    ComboBox com = Ui.Find<ComboBox>(f, "COMselect_CB");
                    Assert.Equal(new[] { "COM7-Customer display", "Auto" }, com.Items.Cast<object>().Select(o => o.ToString()));
                    Assert.Equal(7, My.ToInt(com.Items[0].ToString().Split(' ')[0]));
                }
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(Device);
            }
        }
    }
}
