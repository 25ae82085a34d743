using System.IO;
using System.Linq;
using System.Text;
using Display;
using VFD_Setup;
using Xunit;

namespace VFD_Setup.Tests
{
    /// <summary>
    /// CSerial's serial path against the display stand-in on the COM7 pty.
    /// </summary>
    public class SerialPortTests
    {
        [Fact]
        public void ReadReportsTheBytesItFilled()
        {
            using (DisplayStandIn dev = new DisplayStandIn("type0") { Quiet = true })
            {
                dev.StartSerial("COM7", Directory.GetCurrentDirectory());
                CSerial serial = new CSerial();
                Assert.True(serial.Open("7", 9600));
                try
                {
                    byte[] vid;
                    lock (dev.Sync)
                        vid = Encoding.GetEncoding(28591).GetBytes(dev.State.Vid);
                    serial.SendData(CMD.GetVID);
                    Assert.True(serial.CheckComPortBuffSize(vid.Length, 2000));
                    byte[] b = new byte[vid.Length + 16];
                    int n = serial.Read(ref b, b.Length);
                    Assert.Equal(vid, b.Take(n));
                }
                finally
                {
                    serial.Close();
                }
            }
        }
    }
}
