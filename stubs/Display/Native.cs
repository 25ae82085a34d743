// Stand-in for the customer display: the few libc calls the serial link needs (open, poll,
// read, write on the pty; raw mode; signals to socat) and a CRC-32 for media file checks.
using System;
using System.Runtime.InteropServices;

namespace Display
{
    static class Native
    {
        public const int O_RDWR = 2, O_NOCTTY = 0x100, O_NONBLOCK = 0x800;
        public const short POLLIN = 1;
        public const int SIGTERM = 15;

        [StructLayout(LayoutKind.Sequential)]
        public struct PollFd
        {
            public int Fd;
            public short Events;
            public short Revents;
        }

        [DllImport("libc", SetLastError = true)]
        public static extern int open(string path, int flags);

        [DllImport("libc", SetLastError = true)]
        public static extern int close(int fd);

        [DllImport("libc", SetLastError = true)]
        public static extern IntPtr read(int fd, byte[] buf, IntPtr count);

        [DllImport("libc", SetLastError = true)]
        public static extern IntPtr write(int fd, byte[] buf, IntPtr count);

        [DllImport("libc", SetLastError = true)]
        public static extern int poll([In, Out] PollFd[] fds, uint nfds, int timeout);

        [DllImport("libc", SetLastError = true)]
        public static extern int tcgetattr(int fd, byte[] termios);

        [DllImport("libc", SetLastError = true)]
        public static extern int tcsetattr(int fd, int when, byte[] termios);

        [DllImport("libc")]
        public static extern void cfmakeraw(byte[] termios);

        [DllImport("libc", SetLastError = true)]
        public static extern int kill(int pid, int sig);

        /// <summary>Puts a terminal in raw mode (no echo, no line editing, 8 bits).</summary>
        public static void MakeRaw(int fd)
        {
            byte[] t = new byte[256];
            // If tcgetattr fails, the descriptor is left as it is and no error is reported; the
            // result of tcsetattr is not looked at either.
            if (tcgetattr(fd, t) != 0)
                return;
            cfmakeraw(t);
            tcsetattr(fd, 0, t);
        }

        /// <summary>Writes all bytes, waiting while the pty is full.</summary>
        public static void WriteAll(int fd, byte[] data)
        {
            int off = 0;
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (off < data.Length)
            {
                // The write declared here takes a byte[] from its start with no offset, so after a
                // partial write the remaining bytes are copied into a new array first.
                byte[] part = off == 0 ? data : new byte[data.Length - off];
                if (off > 0)
                    Array.Copy(data, off, part, 0, part.Length);
                long n = (long)write(fd, part, (IntPtr)part.Length);
                if (n > 0)
                {
                    off += (int)n;
                    continue;
                }
                if (DateTime.UtcNow > end)
                    throw new System.IO.IOException("pty write stalled (errno " + Marshal.GetLastWin32Error() + ")");
                System.Threading.Thread.Sleep(2);
            }
        }
    }

    /// <summary>CRC-32 (IEEE, reflected, as zip uses), the checksum the TD820 file header carries.</summary>
    public static class Crc32
    {
        static readonly uint[] table = MakeTable();

        static uint[] MakeTable()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }

        public static uint Compute(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in data)
                c = table[(c ^ b) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFF;
        }
    }
}
