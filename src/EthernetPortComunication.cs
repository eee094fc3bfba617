/*
 * Opens a TCP connection to a device once it answers a ping, sends messages framed with STX/ETX
 * and a two-digit checksum, and reads back a status byte followed by a response body. Connect must
 * succeed before WriteData or ReadData, because both use the network stream that Connect obtains.
 * WriteData clears pending input before it sends, so the next ReadData sees only the reply.
 * ReadData first waits for an ACK (6) or NAK (21) byte, then reads a body whose end depends on the
 * protocol type and on the command's settings, looked up by name. Opening and closing raise a
 * status event whose delegate is guarded by a lock.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Threading;
using System.Text;

namespace Custom.DemoSF
{
    public class EthernetPortComunication
    {
        /// <summary>
        /// This is the lowest read timeout in milliseconds; ReadData uses the larger of this value
        /// and the command's own timeout.
        /// </summary>
        private const int MINIMUM_TIMEOUT = 8000;
        /// <summary>
        /// This is assigned only by Connect; WriteData and ReadData read and write through it.
        /// </summary>
        NetworkStream netStream;
        private int _port = 9100;
        private string _ipAdress = string.Empty;
        /// <summary>
        /// CloseConnection replaces this instance after closing it, because a closed TcpClient is
        /// disposed and cannot connect again.
        /// </summary>
        TcpClient clientSocket = new TcpClient();
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }
        public string Adress
        {
            get { return _ipAdress; }
            set { _ipAdress = value; }
        }
        public bool Connected
        {
            get { return clientSocket.Connected; }
        }
		private readonly object portStatusChangedEventLock = new object(); //lockable object used in event handler declaration
        /// <summary>
        /// This is the backing delegate for PortStatusChangedEvent; it is read and changed only
        /// under portStatusChangedEventLock.
        /// </summary>
        private PortStatusEventHandler portStatusChangedEvent;

        //constructor for EthernetPortComunication class
        public EthernetPortComunication(string adress, int port) : this()
        {
            _port = port;
            _ipAdress = adress;
        }

        public EthernetPortComunication()
        {
        }

        #region Events

        //connectclientSocket to the controller
        public bool Connect()
        {
            bool success = false;
            // Parsing happens outside the try, so an unparsable address throws to the caller
            // instead of returning false.
            IPAddress targetAddress = IPAddress.Parse(_ipAdress);
            try
            {
                // The TCP connect is tried only if the ping reply reports success; otherwise the
                // method returns false without raising an event.
                Ping pingSender = new Ping();
                PingReply reply = pingSender.Send(targetAddress);

                if (reply.Status == IPStatus.Success)
                {
                    clientSocket.Connect(targetAddress,_port);

                    netStream = clientSocket.GetStream();
                    success = true;
                    OnPortStatusChangedEvent(
                        new PortStatusEventArgs(PortStatusEventArgs.StatusType.Opened));
                }
            }
            catch (Exception)
            {
            }
            // This is false when the ping fails or when the ping or connect throws; the Opened
            // event is raised only on success.
            return success;
        }

        //close connection
        public bool CloseConnection()
        {
            bool success=false;
            try
            {
                // The client is closed and replaced only while it is connected, but success is set
                // and Closed is raised either way.
                if (clientSocket.Connected)
                {
					clientSocket.Close();
					clientSocket = new TcpClient();
                }
                success = true;
                OnPortStatusChangedEvent(
                        new PortStatusEventArgs(PortStatusEventArgs.StatusType.Closed));
            }
            catch (Exception)
            {
            }
            return success;

        }
        #endregion

        //write data
        public byte[] WriteData(string counter, string msg)
        {
            char stx = Convert.ToChar(2);
            char etx = Convert.ToChar(3);
            char zero = Convert.ToChar(48);

            // The counter is padded to at least two digits and is never cut; for example "5"
            // becomes "05" and "123" stays as it is.
            counter = counter.PadLeft(2, '0');
            int checkSum = 0;
            char[] counterArray = counter.ToCharArray();
            char[] msgArray = msg.ToCharArray();
            // The checksum begins with the code of the fixed '0' character sent after the counter.
            checkSum += Convert.ToInt32(zero);

            for (int i = 0; i < counterArray.Length; i++)
            {
                checkSum += Convert.ToInt32(counterArray[i]);
            }

            for (int i = 0; i < msgArray.Length; i++)
            {
                // Message characters are summed through CustomEncoding, while counter characters
                // are summed by their UTF-16 code.
                checkSum += CustomEncoding.GetByteFromChar(msgArray[i]);
            }
            // Example: counter "05" with an empty message gives 48+48+53 = 149, and 149 % 100 =
            // 49, which is sent as "49".
            checkSum %= 100;

            // The frame is STX, counter, '0', message, two-digit checksum, ETX.
            string finalMsg = string.Format("{0}{1}{2}{3}{4}{5}", stx, counter, zero, msg, checkSum.ToString().PadLeft(2, '0'), etx);

            byte[] data = CustomEncoding.GetBytesFromString(finalMsg);

            try
            {
                // Unread bytes are thrown away, so a stale reply cannot be taken as the answer to
                // this frame.
                while (netStream.DataAvailable)
                {
                    netStream.ReadByte();
                }
                netStream.Write(data, 0, data.Length);
            }
            catch (Exception)
            {
            }
            // The encoded frame is returned even when the write threw, because exceptions are
            // swallowed.
            return data;
        }

        //read data
        public PortDataResponse ReadData(string command, MainForm.ProtocolType prot)
        {
            bool success = false;
            StringBuilder meaning = new StringBuilder();
            StringBuilder sb = new StringBuilder();

            // For an unknown command pc is null, so the 8000 ms floor applies and
            // responseOnTimeout stays false.
            ProtocolCommand pc = ProtocolCommandList.GetProtocolCommand(command);
            int timeout = MINIMUM_TIMEOUT;
            bool responseOnTimeout = false;
            if (pc != null)
            {
                // Timeout is in seconds; for example 5 becomes 5000, which rises to 8000, and 20
                // becomes 20000.
                timeout = Math.Max(MINIMUM_TIMEOUT, pc.Timeout * 1000);
                responseOnTimeout = pc.ResponseOnTimeout;
            }
            DateTime startTime = DateTime.Now;

            // The loop polls every 10 ms until a byte arrives or the timeout passes.
            while (!netStream.DataAvailable)
            {
                Thread.Sleep(10);

                DateTime currentTime = DateTime.Now;
                TimeSpan interval = currentTime.Subtract(startTime);
                if (interval.TotalMilliseconds >= timeout)
                    break;
            }

            // The first byte is the status; only 6 sets success, and any other value is recorded
            // in sb with no meaning text.
            if (netStream.DataAvailable)
            {
                short tempinp = CustomEncoding.GetIntFromByte(netStream.ReadByte());
                sb.Append(tempinp + " ");
                switch (tempinp)
                {
                    case 6:
                        meaning.Append("ACK ");
                        success = true;
                        break;
                    case 21:
                        meaning.Append("NAK ");
                        break;
                }
            }
            // The clock is reset so that the body read gets its own full timeout.
            startTime = DateTime.Now;
            if (prot == MainForm.ProtocolType.USBCOM)
            {
                bool waitEnd = false;
                // The loop ends on ETX, or when the stream is empty after the timeout has passed
                // since the reset.
                while (!waitEnd)
                {
                    if (!netStream.DataAvailable)
                    {
                        DateTime currentTime = DateTime.Now;
                        TimeSpan interval = currentTime.Subtract(startTime);
                        if (interval.TotalMilliseconds >= timeout)
                            break;
                        Thread.Sleep(10);
                    }
                    if (netStream.DataAvailable)
                    {

                        short tempinp = CustomEncoding.GetIntFromByte(netStream.ReadByte());
                        sb.Append(tempinp + " ");
                        switch (tempinp)
                        {
                            case 2:
                                meaning.Append("STX ");
                                break;
                            case 3:
                                meaning.Append(" ETX");
                                waitEnd = true;
                                break;
                        }
                        // Bytes of 30 and above are shown as characters; STX and ETX are below 30,
                        // so only their labels appear.
                        if (tempinp >= 30)
                        {
                            meaning.Append(Convert.ToChar(tempinp));
                        }
                    }
                }
            }
            else if (prot == MainForm.ProtocolType.CustomDLL)
            {
                // counter counts the bytes read, and invCounter counts the polls that found no
                // data.
                int counter = 0;
                int invCounter = 0;
                if (success && pc != null)
                {
                    // After an ACK, up to ResponseLength body bytes are read, and the timeout is
                    // checked on each pass.
                    while (counter < pc.ResponseLength)
                    {
                        if (netStream.DataAvailable)
                        {
                            short tempinp = CustomEncoding.GetIntFromByte(netStream.ReadByte());
                            counter++;
                            sb.Append(tempinp + " ");
                            if (tempinp >= 30)
                            {
                                meaning.Append(Convert.ToChar(tempinp));
                            }
                        }
                        else
                        {
                            // With responseOnTimeout, more than 10 empty polls end the read early;
                            // without it, the loop spins with no sleep until data comes or the
                            // timeout passes. Here invCounter is never reset, so empty polls add
                            // up across the whole read.
                            if (responseOnTimeout)
                            {
                                invCounter++;
                                Thread.Sleep(10);
                                if (invCounter > 10)
                                    break;
                            }
                        }

                        DateTime currentTime = DateTime.Now;
                        TimeSpan interval = currentTime.Subtract(startTime);
                        if (interval.TotalMilliseconds >= timeout)
                            break;
                    }
                }
                else if (!success)
                {
                    // Without an ACK, at most 5 more bytes are gathered within the timeout;
                    // invCounter resets at each byte, so only 11 empty polls in a row end the
                    // loop. An ACK for an unknown command reads no body.
                    while ((counter < 5) && (DateTime.Now.Subtract(startTime).TotalMilliseconds < timeout))
                    {
                        if (netStream.DataAvailable)
                        {
                            invCounter = 0;

                            short tempinp = CustomEncoding.GetIntFromByte(netStream.ReadByte());
                            counter++;
                            sb.Append(tempinp + " ");
                            if (tempinp >= 30)
                            {
                                meaning.Append(Convert.ToChar(tempinp));
                            }
                        }
                        else
                        {
                            if (responseOnTimeout)
                            {
                                invCounter++;
                                Thread.Sleep(10);
                                if (invCounter > 10)
                                    break;
                            }
                        }
                    }
                }
            }
            // sb holds the decimal byte values separated by spaces, and meaning holds the labels
            // and printable characters.
            return new PortDataResponse(sb.ToString(), meaning.ToString());
        }

        protected virtual void OnPortStatusChangedEvent(PortStatusEventArgs e)
        {
            // The delegate is copied under the lock and invoked outside it, so handlers run
            // without holding the lock and a removal cannot clear it between the check and the
            // call.
            PortStatusEventHandler handler;
            lock (portStatusChangedEventLock)
            {
                handler = portStatusChangedEvent;
            }
            if (handler != null)
            {
                // Invokes the delegates.
                handler(this, e);
            }
        }

        /// <summary>
        /// The custom accessors use the same lock as OnPortStatusChangedEvent when they add or
        /// remove handlers.
        /// </summary>
        public event PortStatusEventHandler PortStatusChangedEvent
        {
            add
            {
                lock (portStatusChangedEventLock)
                {
                    portStatusChangedEvent += value;
                }
            }

            remove
            {
                lock (portStatusChangedEventLock)
                {
                    portStatusChangedEvent -= value;
                }
            }
        }

    }
}
