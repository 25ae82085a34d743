using System.Security.Cryptography;

namespace VFD_Setup
{
    /// <summary>
    /// Standard CRC-32 (polynomial 0xEDB88320, reflected, initial value and final XOR 0xFFFFFFFF)
    /// as a HashAlgorithm; the hash is the 4 bytes of the CRC, most significant first.
    /// </summary>
    internal class Crc32 : HashAlgorithm
    {
        static readonly uint[] Table = MakeTable();
        uint crc;

        public Crc32()
        {
            HashSizeValue = 32;
            Initialize();
        }

        public static new Crc32 Create()
        {
            return new Crc32();
        }

        public override void Initialize()
        {
            crc = 0xFFFFFFFF;
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            for (int i = ibStart; i < ibStart + cbSize; i++)
                crc = Table[(crc ^ array[i]) & 0xFF] ^ (crc >> 8);
        }

        protected override byte[] HashFinal()
        {
            uint c = crc ^ 0xFFFFFFFF;
            return new byte[] { (byte)(c >> 24), (byte)(c >> 16), (byte)(c >> 8), (byte)c };
        }

        static uint[] MakeTable()
        {
            uint[] t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }
    }
}
