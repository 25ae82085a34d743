using VFD_Setup;
using Xunit;

namespace VFD_Setup.Tests
{
    public class ToolkitTests
    {
        [Fact]
        public void HexTextTurnsIntoBytesAndBack()
        {
            byte[] b = My.ToByteArray("1D49A801");
            Assert.Equal(new byte[] { 0x1D, 0x49, 0xA8, 0x01 }, b);
            Assert.Equal("1D49A801", My.ToHexString(b));
        }
    }
}
