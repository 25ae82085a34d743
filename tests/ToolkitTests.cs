/*
 * Tests the DeviceToolkit conversions between hex text and bytes, digit text and integers, integer
 * lists and separated text, and device reply bytes and strings.
 */
using System.Linq;
using VFD_Setup;
using Xunit;

namespace VFD_Setup.Tests
{
    /// <summary>
    /// DeviceToolkit's conversions that the jobs rest on.
    /// </summary>
    public class ToolkitTests
    {
        [Fact]
        public void HexTextTurnsIntoBytesAndBack()
        {
            // Lowercase hex is read too, but ToHexString always writes uppercase.
            byte[] b = DeviceToolkit.ToByteArray("1D49a8FF");
            Assert.Equal(new byte[] { 0x1D, 0x49, 0xA8, 0xFF }, b);
            Assert.Equal("1D49A8FF", DeviceToolkit.ToHexString(b));
        }

        [Fact]
        public void ToIntKeepsOnlyTheDigits()
        {
            Assert.Equal(7, DeviceToolkit.ToInt("COM7-Customer"));
            // The sign and the decimal point are both dropped, so -1.5 becomes 15.
            Assert.Equal(15, DeviceToolkit.ToInt("-1.5"));
            Assert.Equal(0, DeviceToolkit.ToInt(""));
            Assert.Equal(new[] { 9600, 115200 }, DeviceToolkit.ToInt(new[] { "9,600", "115200 bps" }));
        }

        [Fact]
        public void IntListsWrittenByAInt2StringAreReadBackBySplitToInts()
        {
            string[] spr = { "^*!!*^" };
            string text = DeviceToolkit.aInt2String(spr[0], new[] { 1, 20, 3 });
            // The separator also follows the last item, and SplitToInts skips the empty tail this
            // leaves.
            Assert.Equal("1^*!!*^20^*!!*^3^*!!*^", text);
            Assert.Equal(new[] { 1, 20, 3 }, DeviceToolkit.SplitToInts(text, spr));
        }

        [Fact]
        public void ReadByte2StrDropsControlBytesAcksAndTheByteBeforeCR()
        {
            byte[] reply = { 0x02, (byte)'9', (byte)'6', 0x00, (byte)'0', (byte)'0', (byte)' ', 0x0D, 0xAA };
            // Only the four digits are kept: 0x02 and 0x00 are dropped, and the space before CR
            // and everything after CR are left out.
            Assert.Equal("9600", DeviceToolkit.ReadByte2Str(reply));
            // Reading from index 3 leaves only the two '0' bytes.
            Assert.Equal("00", DeviceToolkit.ReadByte2Str(reply, false, 3));
        }
    }
}
