// Stand-in for the customer display: its links. TcpLink listens on 127.0.0.1 for CSerial's
// "TCP:<ip>:<port>" path, one session per connection. PtyLink starts socat to make a pty pair,
// links one end as COMn in the program's working directory (Mono's SerialPort opens "COMn"
// there), serves the other end, and registers the port in the registry like a plugged-in USB
// serial device; Dispose removes the link and the records again.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;

namespace Display
{
    /// <summary>How the serial stand-in registers itself (HKLM, as Windows does for a USB serial device).</summary>
    public sealed class SerialOptions
    {
        public string Vid = "FFFF";
        public string Pid = "0001";
        public string Instance = "STANDIN0001";
        /// <summary>Device text; the registry FriendlyName is this plus " (COMn)".</summary>
        public string FriendlyText = "VFD Stand-in USB Serial Device";
        public bool Register = true;
    }

    sealed class TcpLink : IDisposable
    {
        readonly DisplayStandIn dev;
        readonly TcpListener listener;
        readonly Thread acceptThread;
        readonly List<Socket> clients = new List<Socket>();
        volatile bool stopping;
        int connections;

        public int Port { get; private set; }

        public TcpLink(DisplayStandIn dev, int port)
        {
            this.dev = dev;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            dev.Print("listening on 127.0.0.1:" + Port + " (profile " + dev.Profile.Name + ")");
            acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "tcp accept " + Port };
            acceptThread.Start();
        }

        void AcceptLoop()
        {
            while (!stopping)
            {
                Socket s;
                try { s = listener.AcceptSocket(); }
                catch { break; }
                lock (clients)
                    clients.Add(s);
                int n = Interlocked.Increment(ref connections);
                new Thread(() => Serve(s, "tcp:" + Port + "#" + n)) { IsBackground = true }.Start();
            }
        }

        void Serve(Socket s, string name)
        {
            var session = dev.CreateSession(name);
            session.SilenceMs = dev.TcpSilenceMs;
            var buf = new byte[65536];
            DateTime last = DateTime.UtcNow;
            try
            {
                while (!stopping)
                {
                    if (s.Poll(10000, SelectMode.SelectRead))
                    {
                        int n = s.Receive(buf);
                        if (n <= 0)
                            break;
                        last = DateTime.UtcNow;
                        // CSerial sleeps max(50, 2 x length) ms after each TCP write, so a shorter
                        // gap is no sign that the program is waiting.
                        session.SilenceMs = Math.Max(dev.TcpSilenceMs, Math.Min(20000, Math.Max(50, 2 * n) + 50));
                        Send(s, session.Feed(buf, n));
                    }
                    else
                        Send(s, session.Idle((int)(DateTime.UtcNow - last).TotalMilliseconds));
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            try { Send(s, session.Closed()); } catch { }
            lock (clients)
                clients.Remove(s);
            try { s.Close(); } catch { }
        }

        static void Send(Socket s, List<byte[]> replies)
        {
            foreach (var r in replies)
                s.Send(r);
        }

        public void Dispose()
        {
            stopping = true;
            try { listener.Stop(); } catch { }
            lock (clients)
                foreach (var c in clients)
                    try { c.Close(); } catch { }
            acceptThread.Join(2000);
        }
    }

    sealed class PtyLink : IDisposable
    {
        readonly DisplayStandIn dev;
        readonly SerialOptions opt;
        readonly string com;
        readonly string peerPath;
        readonly Process socat;
        readonly Thread thread;
        readonly DisplaySession session;
        volatile bool stopping;
        int fd = -1;
        bool registered;

        public string LinkPath { get; private set; }

        public PtyLink(DisplayStandIn dev, string comName, string directory, SerialOptions opt)
        {
            this.dev = dev;
            this.opt = opt;
            string digits = new string((comName ?? "").Where(char.IsDigit).ToArray());
            if (digits.Length == 0)
                throw new ArgumentException("serial port name needs a number, e.g. COM7");
            com = "COM" + int.Parse(digits);
            LinkPath = Path.Combine(Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory), com);
            peerPath = Path.Combine(Path.GetTempPath(), "vfd-standin-" + Process.GetCurrentProcess().Id + "-" + com);
            RemoveLink(LinkPath);
            RemoveLink(peerPath);

            socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + LinkPath + " pty,raw,echo=0,link=" + peerPath)
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            });
            DateTime end = DateTime.UtcNow.AddSeconds(5);
            while (!(IsLink(LinkPath) && IsLink(peerPath)))
            {
                if (socat.HasExited || DateTime.UtcNow > end)
                {
                    string err = socat.HasExited ? socat.StandardError.ReadToEnd() : "timeout";
                    Cleanup();
                    throw new IOException("socat did not make the pty pair: " + err);
                }
                Thread.Sleep(20);
            }
            fd = Native.open(peerPath, Native.O_RDWR | Native.O_NOCTTY | Native.O_NONBLOCK);
            if (fd < 0)
            {
                int errno = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                Cleanup();
                throw new IOException("cannot open " + peerPath + " (errno " + errno + ")");
            }
            Native.MakeRaw(fd);
            session = dev.CreateSession(com);
            session.SilenceMs = dev.SerialSilenceMs;
            if (opt.Register)
                Register();
            dev.Print("serving " + LinkPath + " (profile " + dev.Profile.Name + ")");
            thread = new Thread(Loop) { IsBackground = true, Name = "pty " + com };
            thread.Start();
        }

        void Loop()
        {
            var pfd = new Native.PollFd[1];
            var buf = new byte[65536];
            DateTime last = DateTime.UtcNow;
            while (!stopping)
            {
                pfd[0].Fd = fd;
                pfd[0].Events = Native.POLLIN;
                pfd[0].Revents = 0;
                int r = Native.poll(pfd, 1, 10);
                List<byte[]> replies;
                if (r > 0 && (pfd[0].Revents & Native.POLLIN) != 0)
                {
                    long n = (long)Native.read(fd, buf, (IntPtr)buf.Length);
                    if (n <= 0)
                    {
                        Thread.Sleep(5);
                        continue;
                    }
                    last = DateTime.UtcNow;
                    replies = session.Feed(buf, (int)n);
                }
                else
                {
                    if (r > 0)
                        Thread.Sleep(5); // hang-up or error flags only
                    replies = session.Idle((int)(DateTime.UtcNow - last).TotalMilliseconds);
                }
                foreach (var reply in replies)
                {
                    try { Native.WriteAll(fd, reply); }
                    catch (IOException e) { dev.Print(com + ": " + e.Message); }
                }
            }
        }

        // ---- registry: Enum\USB\VID_x&PID_y\<instance> and HARDWARE\DEVICEMAP\SERIALCOMM ----

        string DeviceKey
        {
            get { return @"SYSTEM\CurrentControlSet\Enum\USB\VID_" + opt.Vid + "&PID_" + opt.Pid; }
        }

        string SerialCommValue
        {
            get { return @"\Device\VFDStandIn" + com.Substring(3); }
        }

        void Register()
        {
            using (var k = Registry.LocalMachine.CreateSubKey(DeviceKey + @"\" + opt.Instance))
            {
                k.SetValue("FriendlyName", opt.FriendlyText + " (" + com + ")");
                k.SetValue("DeviceDesc", opt.FriendlyText);
                k.SetValue("Mfg", "Stand-in");
                k.SetValue("HardwareID", new[] { @"USB\VID_" + opt.Vid + "&PID_" + opt.Pid });
                using (var p = k.CreateSubKey("Device Parameters"))
                    p.SetValue("PortName", com);
            }
            // Windows' serial drivers name their SERIALCOMM value after their own device object;
            // here the name is built from a fixed prefix and the port number, so COM7 gives
            // \Device\VFDStandIn7.
            using (var k = Registry.LocalMachine.CreateSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM"))
                k.SetValue(SerialCommValue, com);
            registered = true;
        }

        void Unregister()
        {
            if (!registered)
                return;
            registered = false;
            try
            {
                Registry.LocalMachine.DeleteSubKeyTree(DeviceKey + @"\" + opt.Instance, false);
                using (var k = Registry.LocalMachine.OpenSubKey(DeviceKey, true))
                    if (k != null && k.SubKeyCount == 0 && k.ValueCount == 0)
                    {
                        k.Close();
                        Registry.LocalMachine.DeleteSubKey(DeviceKey, false);
                    }
                using (var k = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM", true))
                    if (k != null)
                        k.DeleteValue(SerialCommValue, false);
            }
            catch (Exception e)
            {
                dev.Print(com + ": registry clean-up failed: " + e.Message);
            }
        }

        // ---- links ----

        /// <summary>True when the link exists and points at an existing pty.</summary>
        static bool IsLink(string path)
        {
            try { return File.Exists(path); }
            catch { return false; }
        }

        /// <summary>Removes a link, dangling or not.</summary>
        static void RemoveLink(string path)
        {
            try
            {
                var attr = new FileInfo(path).Attributes;
                if ((int)attr != -1)
                    File.Delete(path);
            }
            catch { }
        }

        void Cleanup()
        {
            if (fd >= 0)
            {
                Native.close(fd);
                fd = -1;
            }
            if (socat != null && !socat.HasExited)
            {
                Native.kill(socat.Id, Native.SIGTERM);
                if (!socat.WaitForExit(1000))
                    try { socat.Kill(); } catch { }
            }
            RemoveLink(LinkPath);
            RemoveLink(peerPath);
        }

        public void Dispose()
        {
            stopping = true;
            if (thread != null)
                thread.Join(2000);
            if (session != null)
                foreach (var r in session.Closed())
                    try { Native.WriteAll(fd, r); } catch { }
            Unregister();
            Cleanup();
            dev.Print("stopped " + LinkPath);
        }
    }
}
