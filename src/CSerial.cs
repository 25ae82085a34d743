/*
 * Gives one link API over either a serial port or a TCP socket, chosen by Open from the text of
 * the port string and remembered in bEthernet. Every write, read and wait method branches on that
 * flag, so Open must succeed before any of them is called. Reads wait by polling
 * CheckComPortBuffSize, which sleeps and pumps Windows Forms messages. TransferComplete gathers a
 * reply of unknown length, ReadString and Check_return pair a write with a read, and Close
 * releases whichever link is open.
 */
using System;
using System.IO.Ports;
using System.IO;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Text;

namespace VFD_Setup
{
    internal class CSerial
    {
        /// <summary>
        /// Created only by the serial branch of Open; BaudRate and BytesToRead read it directly, so
        /// they need that branch to have run.
        /// </summary>
        public SerialPort serialPort;
        /// <summary>
        /// Holds "COM" plus a number after a serial open, and is emptied when the open fails;
        /// Open() reuses it.
        /// </summary>
        public string iPort;
        public int BaudRate
        {
            get { return serialPort.BaudRate; }
            // Also updates Baud so that a later Open() reopens at the new rate.
            set { Baud = serialPort.BaudRate = value; }
        }

        public int BytesToRead
        {
            get { return serialPort.BytesToRead; }
        }

        public bool DsrHolding
        {
            get
            {
                // Any exception, such as a closed or never-created port, reads as false.
                try { return serialPort.DsrHolding; }
                catch { return false; }
            }
        }

        // Record
        public bool bRecord;
        public bool bEthernet;

        public bool IsOpen
        {
            // On TCP only a non-null socket is checked, not whether it is still connected.
            get { return bEthernet ? tcp != null : serialPort != null && serialPort.IsOpen; }
        }

        public void ClearComPortBuff()
        {
            // Nothing is discarded on TCP, so unread bytes stay in the stream for the next read.
            if (bEthernet)
            {
            }
            else
            {
                serialPort.DiscardInBuffer();
            }
        }

        public int Baud;
        /// <summary>
        /// Chunk size for SendData: 2000 bytes go out as two 768-byte writes and one of 464.
        /// </summary>
        public int MAX_Len;
        public CSerial()
        {
            iPort = string.Empty;
            MAX_Len = 768;
            bRecord = false;
            bEthernet = false;
        }

        ~CSerial()
        {
            Close();
        }

        public bool Open(string sPort, int nBaud)
        {
            // Any string containing "TCP" takes this branch, and it expects the address in the
            // second colon-separated field and the port in the third; a failed connect leaves
            // OpenEthernet as an exception, not as false.
            if (sPort.Contains("TCP") || (sPort.Contains("ETH") && sPort.Contains("TCP")))
            {
                // ETH:TCP:
                bEthernet = true;
                string[] ss = sPort.Split(':');
                if (OpenEthernet(ss[1], ss[2]))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                bEthernet = false;
                try
                {
                    string sTemp = "COM" + DeviceToolkit.ToInt(sPort).ToString();
                    serialPort = new SerialPort(sTemp, nBaud);
                    serialPort.Open();
                    // Timeouts of 1000 ms are set after the port is opened.
                    serialPort.WriteTimeout = 1000;
                    serialPort.ReadTimeout = 1000;

                    iPort = sTemp;
                    Baud = nBaud;
                    return true;
                }
                catch
                {
                    // Clearing both values makes Open() return false until a later serial open
                    // succeeds.
                    iPort = string.Empty;
                    Baud = 0;
                    return false;
                }
            }
        }

        public bool Open()
        {
            // Only the serial branch stores iPort and Baud, so this reopens the last serial port.
            if (iPort.Length > 0 && Baud != 0)
                return Open(iPort, Baud);
            else
                return false;
        }

        public bool Close()
        {
            if (bEthernet)
            {
                try
                {
                    // Both fields are nulled so that IsOpen reports false and a later Open starts
                    // fresh.
                    if (stream != null)
                    {
                        stream.Dispose();
                        stream = null;
                    }
                    if (tcp != null)
                    {
                        tcp.Close();
                        tcp = null;
                    }
                    return true;
                }
                catch { return false; }
            }
            else
            {
                try
                {
                    // The SerialPort object is kept after closing, so BaudRate and BytesToRead
                    // stay readable.
                    if (serialPort != null && serialPort.IsOpen)
                        serialPort.Close();
                    return true;
                }
                catch { return false; }
            }
        }

        public bool ComPortWrite(Byte[] Buff, int Offset, int BuffSize)
        {
            if (bEthernet)
            {
                try
                {
                    // The pause below uses the whole array length, not BuffSize.
                    stream.Write(Buff, Offset, BuffSize);
                }
                catch { return false; }
                // Waits about 2 ms per byte for packets longer than 12 bytes and a fixed 50 ms
                // otherwise, e.g. 100 bytes wait 200 ms. This paces the device after each write.
                Thread.Sleep(Buff.Length > 12 ? Buff.Length * 2 : 50);
                return true;
            }
            else
            {
                // On serial, write errors are not caught and reach the caller.
                serialPort.Write(Buff, Offset, BuffSize);
                return true;
            }
        }

        /// <summary>
        /// Same as ComPortWrite for the whole buffer; sendByte is not read.
        /// </summary>
        public bool Send(Byte[] Buff, bool sendByte = false)
        {
            if (bEthernet)
            {
                try
                {
                    stream.Write(Buff, 0, Buff.Length);
                }
                catch { return false; }
                Thread.Sleep(Buff.Length > 12 ? Buff.Length * 2 : 50);
                return true;
            }
            else
            {
                serialPort.Write(Buff, 0, Buff.Length);
                return true;
            }
        }

        public bool SendData(Byte[] Buff, bool sendByte = false)
        {
            if (bEthernet)
            {
                try
                {
                    stream.Write(Buff, 0, Buff.Length);
                }
                catch { return false; }
                Thread.Sleep(Buff.Length > 12 ? Buff.Length * 2 : 50);
                return true;
            }
            else
            {
                try
                {
                    if (bRecord)
                    {
                        File.AppendAllText("Send_Record.txt", BitConverter.ToString(Buff).Replace("-", "") + "\x0D\x0A");
                    }

                    // Waits until the driver has sent everything queued earlier, pumping messages
                    // meanwhile.
                    while (serialPort.BytesToWrite != 0)
                        Application.DoEvents();

                    if (sendByte)
                    {
                        // sendByte makes one Write call per byte.
                        for (int i = 0; i < Buff.Length; i++)
                            serialPort.Write(Buff, i, 1);
                    }
                    else
                    {
                        if (Buff.Length > MAX_Len)
                        {
                            int iLen = Buff.Length;
                            // Example: 1600 bytes give iLoop 2 and iRest 64; when the length is an
                            // exact multiple, the last Write has a count of 0.
                            int iLoop = iLen / MAX_Len;
                            int iRest = iLen % MAX_Len;

                            for (int i = 0; i < iLoop; i++)
                                serialPort.Write(Buff, i * MAX_Len, MAX_Len);

                            serialPort.Write(Buff, iLoop * MAX_Len, iRest);
                        }
                        else
                            serialPort.Write(Buff, 0, Buff.Length);
                    }

                    // Returns only once the driver's output queue is empty.
                    while (serialPort.BytesToWrite != 0)
                        Application.DoEvents();
                    return true;
                }
                catch { return false; }
            }
        }

        public int Read(ref byte[] buffer, int Buffsize, int TimeOut = 800)
        {
            if (bEthernet)
            {
                // The first wait is for the whole count, up to TimeOut; TCP always reports
                // Buffsize even when zeros were filled in.
                CheckComPortBuffSize(Buffsize, TimeOut);
                for (int i = 0; i < Buffsize; i++)
                {
                    if (stream.DataAvailable)
                        buffer[i] = (byte)stream.ReadByte();
                    else
                    {
                        // Waits for the next byte; once a wait has run out, the rest reads as 0
                        // without waiting again.
                        if (!CheckComPortBuffSize(1, TimeOut)) TimeOut = 0;
                        if (stream.DataAvailable) buffer[i] = (byte)stream.ReadByte();
                        else buffer[i] = 0;
                    }
                }
                return Buffsize;
            }
            else
            {
                // Fewer bytes than asked for can come back; the count read is reported.
                return serialPort.Read(buffer, 0, Buffsize);
            }
        }

        public int ReadData(ref byte[] buffer, int Buffsize, int TimeOut = 800)
        {
            try
            {
                if (bEthernet)
                {
                    CheckComPortBuffSize(Buffsize, TimeOut);
                    for (int i = 0; i < Buffsize; i++)
                    {
                        if (stream.DataAvailable)
                            buffer[i] = (byte)stream.ReadByte();
                        else
                        {
                            // Waits for the next byte; once a wait has run out, the rest reads
                            // as 0 without waiting again.
                            if (!CheckComPortBuffSize(1, TimeOut)) TimeOut = 0;
                            if (stream.DataAvailable) buffer[i] = (byte)stream.ReadByte();
                            else buffer[i] = 0;
                        }
                    }
                    return Buffsize;
                }
                else
                {
                    // Reads only when the full count is already queued or arrives in time, so Read
                    // returns exactly Buffsize; otherwise 0 is returned and buffer is left as it
                    // was.
                    if ((serialPort.BytesToRead >= Buffsize) ||
                        (CheckComPortBuffSize(Buffsize, TimeOut)))
                    {
                        serialPort.Read(buffer, 0, Buffsize);
                        return Buffsize;
                    }
                    else return 0;
                }
            }
            catch { return 0; }
        }

        public int ReadData(ref byte[] buffer, int Buffsize, int offset, int TimeOut = 800)
        {
            try
            {
                // On TCP the bytes are read as above and copied in at offset; on the serial port
                // an exception is caught and gives 0.
                if (bEthernet)
                {
                    byte[] part = new byte[Buffsize];
                    // On TCP the inner ReadData always returns the full count, so all of part is
                    // copied.
                    Buffsize = ReadData(ref part, Buffsize, TimeOut);
                    Array.Copy(part, 0, buffer, offset, Buffsize);
                    return Buffsize;
                }
                if ((serialPort.BytesToRead >= Buffsize) ||
                    (CheckComPortBuffSize(Buffsize, TimeOut)))
                {
                    serialPort.Read(buffer, offset, Buffsize);
                    return Buffsize;
                }
                else return 0;
            }
            catch { return 0; }
        }

        /// <summary>
        /// On timeout or exception the result is a one-byte array holding errorcode, so ReadByte(4)
        /// that times out returns { 0 }; the caller tells failure by length or value.
        /// </summary>
        public byte[] ReadByte(int Buffsize, int TimeOut = 800, byte errorcode = 0)
        {
            byte[] buffer = new byte[Buffsize];
            byte[] byteArray = new byte[] { errorcode }; // 1 Byte CANCEL CMD
            try
            {
                if (bEthernet)
                {
                    CheckComPortBuffSize(Buffsize, TimeOut);
                    for (int i = 0; i < Buffsize; i++)
                    {
                        if (stream.DataAvailable)
                            buffer[i] = (byte)stream.ReadByte();
                        else
                        {
                            // Waits for the next byte; once a wait has run out, the rest reads
                            // as 0 without waiting again.
                            if (!CheckComPortBuffSize(1, TimeOut)) TimeOut = 0;
                            if (stream.DataAvailable) buffer[i] = (byte)stream.ReadByte();
                            else buffer[i] = 0;
                        }
                    }
                    return buffer;
                }
                else
                {
                    if ((serialPort.BytesToRead >= Buffsize) ||
                        (CheckComPortBuffSize(Buffsize, TimeOut)))
                    {
                        serialPort.Read(buffer, 0, Buffsize);
                        return buffer;
                    }
                    else return byteArray;
                }
            }
            catch { return byteArray; }
        }

        /// <summary>
        /// Returns true once at least BuffSize bytes wait to be read, false at the deadline or on
        /// any exception.
        /// </summary>
        public bool CheckComPortBuffSize(int BuffSize, int TimeOut)
        {
            if (bEthernet)
            {
                try
                {
                    // Polls every 2 ms and pumps UI messages while waiting, so event handlers may
                    // run inside this call.
                    DateTime deadline = DateTime.Now.AddMilliseconds(TimeOut);
                    do
                    {
                        if (DateTime.Now > deadline)
                            return false;
                        Thread.Sleep(2);
                        Application.DoEvents();
                    } while (tcp.Available < BuffSize);
                    return true;
                }
                catch { return false; }
            }
            else
            {
                try
                {
                    DateTime deadline = DateTime.Now.AddMilliseconds(TimeOut);
                    do
                    {
                        if (DateTime.Now > deadline)
                            return false;
                        Thread.Sleep(2);
                        Application.DoEvents();
                    } while (serialPort.BytesToRead < BuffSize);
                    return true;
                }
                catch { return false; }
            }
        }

        public Byte[] TransferComplete(Byte stop = 0, int limit = 999)
        {
            if (bEthernet)
            {
                // Pings the saved address before each TCP collection; a failed ping shows a
                // message but reading goes on.
                pingIP(saveIP);
                Byte[] byteArray = new Byte[65536];
                int tot1 = 0;
                int dat1 = 0;
                // If nothing arrives within 1000 ms, tot1 stays 0 and the loop breaks, returning
                // an empty array; limit is not used on TCP.
                CheckComPortBuffSize(1, 1000);
                while (dat1 != -1)
                {
                    if (stream.DataAvailable)
                    {
                        dat1 = stream.ReadByte();
                    }
                    else
                    {
                        if (tot1 == 0)
                        {
                            break;
                        }
                        // After at least one byte, the gap allowed is 25 ms when stop is 0 or the
                        // last byte equals stop, else 500 ms; with stop 0x0D, gaps up to 500 ms
                        // are waited out until a 0x0D arrives.
                        int temp = !(stop == 0 || byteArray[tot1 - 1] == stop) ? 500 : 25;
                        CheckComPortBuffSize(1, temp);
                        if (!stream.DataAvailable) dat1 = -1;
                        else dat1 = stream.ReadByte();

                    }
                    if (dat1 != -1)
                        byteArray[tot1++] = (byte)dat1;
                }

                Byte[] DataArray = new Byte[tot1];
                for (int i = 0; i < tot1; i++)
                    DataArray[i] = byteArray[i];
                return DataArray;
            }
            else
            {
                int tot1 = 0;
                // tot2 starts at 1 so the first round runs with tot1 0.
                int tot2 = 1;
                try
                {
                    if (serialPort.BytesToRead < 1)
                        CheckComPortBuffSize(1, 500);

                    // Samples the queued count 25 ms apart until two samples match, the count
                    // reaches limit, or 250 rounds (about 6.25 s) pass.
                    for (int i = 0; i < 250 && tot1 != tot2 && tot1 < limit; i++)
                    {
                        tot1 = serialPort.BytesToRead;
                        Thread.Sleep(25);
                        tot2 = serialPort.BytesToRead;
                    }

                    // Caps the read at limit: with 1200 bytes queued and limit 999, 999 are read
                    // and the rest stay in the driver.
                    int tot3 = (tot1 < limit) ? serialPort.BytesToRead : limit;
                    Byte[] sBuffer = new Byte[tot3];
                    // If this read times out, ReadData returns 0 and sBuffer stays all zeros.
                    ReadData(ref sBuffer, sBuffer.Length, 800);

                    if (stop != 0 && tot3 > 0 && sBuffer[tot3 - 1] != stop)
                    {
                        // If the stop byte has not arrived, the method calls itself to read more,
                        // up to what is left of limit.
                        Byte[] moreData = TransferComplete(stop, limit - tot3);
                        Byte[] trueData = new Byte[sBuffer.Length + moreData.Length];
                        Array.Copy(sBuffer, 0, trueData, 0, sBuffer.Length);
                        Array.Copy(moreData, 0, trueData, sBuffer.Length, moreData.Length);
                        return trueData;
                    }

                    return sBuffer;
                }
                catch { return new Byte[1] { 0 }; }
            }
        }

        /// <summary>
        /// Returns an empty string unless exactly Buffsize bytes come back; each byte maps to the
        /// char with the same code.
        /// </summary>
        public string ReadString(byte[] VFDCmd, int Buffsize)
        {
            string ReadStr = string.Empty;
            ClearComPortBuff();
            ComPortWrite(VFDCmd, 0, VFDCmd.Length);
            byte[] Buffer = new byte[Buffsize];
            if (ReadData(ref Buffer, Buffsize) == Buffsize)
            {
                for (int i = 0; i < Buffsize; i++)
                {
                    ReadStr = ReadStr + Convert.ToChar(Buffer[i]);
                }
            }
            return ReadStr;
        }

        public bool Check_return(byte[] CMD, byte bReturn = 0xAA, int times = 1)
        {
            // Before each further read, re[0] is set to a value unlike bReturn (255 when bReturn
            // is 0, else 0), so a byte from a read that did not refresh it cannot pass.
            Byte rbReturn = bReturn == 0 ? (Byte)255 : (Byte)0;

            try
            {
                byte[] re = new byte[1];

                // Sends through SendData, whose result is not checked; each expected byte then
                // gets up to 3000 ms, so times 2 with 0xAA needs two 0xAA replies.
                SendData(CMD);
                for (int i = 0; i < times; i++)
                {
                    int readResult = ReadData(ref re, 1, 3000);
                    if (re[0] != bReturn || readResult == 0)
                        return false;
                    re[0] = rbReturn;
                }
                return true;
            }
            catch { return false; }
        }

        private Socket tcp;
        private NetworkStream stream;


        private bool OpenEthernet(string IP, string Port)
        {
            try
            {

                // Stored for the ping that TransferComplete sends on each TCP collection.
                saveIP = IP;
                pingIP(IP);

                IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(IP), int.Parse(Port));
                tcp = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                // The IPEndPoint above is built only to parse the values; the connect uses the raw
                // IP string and DeviceToolkit.ToInt on the port.
                IAsyncResult result = tcp.BeginConnect(IP, DeviceToolkit.ToInt(Port), null, null);
                // Waits up to 3000 ms for the connect.
                bool success = result.AsyncWaitHandle.WaitOne(3000);
                if (!success) throw new Exception("PRINT_TEST_14");

                stream = new NetworkStream(tcp);
                // Read and write on the stream time out after 1000 ms.
                stream.ReadTimeout = stream.WriteTimeout = 1000;

                return true;
            }
            catch
            {
                // Every failure, including parse errors, ends up as this one exception; the
                // socket is closed first so that IsOpen reports no link.
                Close();
                throw new Exception("PRINT_TEST_14");
            }

        }

        public bool pingIP(string IP)
        {
            // Up to three pings of 200 ms each, carrying the 33 ASCII bytes of data with
            // DontFragment set; true on the first success, a message box and false after the third
            // failure.
            for (int i = 0; i < 3; i++)
            {
                Ping p = new Ping();
                PingOptions options = new PingOptions();

                options.DontFragment = true;
                string data = "1234567890abcdefghijklmnopqrstuvw";

                byte[] buffer = Encoding.ASCII.GetBytes(data);
                int timeout = 200; // Timeout in ms

                PingReply reply = p.Send(IPAddress.Parse(IP), timeout, buffer, options);
                if (reply.Status != IPStatus.Success && i == 2)
                {
                    MessageBox.Show("PRINT_TEST_15");
                    break;
                }
                if (reply.Status == IPStatus.Success)
                {
                    return true;
                }
            }
            return false;
        }
        private string saveIP;

    }
}
