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
        const string SerialMap = @"HARDWARE\DEVICEMAP\SERIALCOMM";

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
                Assert.Equal(new[] { "1234;5678#SER00001$COM7-Customer display" }, OPOSReg.GetPortInf());
                using (Form1 f = new Form1(""))
                {
                    ComboBox com = Ui.Find<ComboBox>(f, "COMselect_CB");
                    Assert.Equal(new[] { "COM7-Customer display", "Auto" }, com.Items.Cast<object>().Select(o => o.ToString()));
                    Assert.Equal(7, DeviceToolkit.ToInt(com.Items[0].ToString().Split(' ')[0]));
                }
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(Device);
            }
        }

        [Fact]
        public void RegistryHelpersNameTheVidAndPidOfAPluggedInPort()
        {
            using (RegistryKey inst = Registry.LocalMachine.CreateSubKey(Device + @"\SER00001"))
            {
                inst.SetValue("FriendlyName", "Customer display (COM7)");
                inst.CreateSubKey("Device Parameters").SetValue("PortName", "COM7");
            }
            using (RegistryKey map = Registry.LocalMachine.CreateSubKey(SerialMap))
                map.SetValue(@"\Device\USBSER000", "COM7");
            try
            {
                Assert.Equal("VID_1234&PID_5678", OPOSReg.GetPortID("COM7"));
                Assert.Equal("COM7-1234_5678;", OPOSReg.GetIDandPort_PnP());
                Assert.Equal("COM7", OPOSReg.GetIDPort("1234;5678"));
                Assert.Equal("COM7-1234_5678;", OPOSReg.GetIDandPort_REG());
                Assert.Equal(1, OPOSReg.USBDriverNum("1234;5678"));
                string serial = null, port = null;
                OPOSReg.USBPortInfo("1234;5678", 0, ref serial, ref port);
                // Mono's registry gives subkey names in lower case.
                Assert.Equal("SER00001", serial, ignoreCase: true);
                Assert.Equal("COM7", port);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(Device);
                using (RegistryKey map = Registry.LocalMachine.OpenSubKey(SerialMap, true))
                    map.DeleteValue(@"\Device\USBSER000");
            }
        }
    }
}
