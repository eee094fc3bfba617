/*
 * Drives a serial link: it sends framed text commands and collects the device's reply byte by
 * byte. The constructor takes a snapshot of the system's port names. OpenPort applies a
 * SerialPortParams to the single SerialPort and can probe the device with command 1109, raising
 * the status event on success. WriteData builds an STX/ETX frame with a decimal checksum and opens
 * the port on demand. ReadData is given the same command code as the preceding write, as the probe
 * shows, and takes its timeout and length rules from ProtocolCommandList. Failures in open, close
 * and write are swallowed and show only in return values.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using Custom.DemoSF;
using System.Threading;
using System.Text;
using System.IO.Ports;

namespace Custom.DemoSF
{
    class SerialPortComunication
    {
        /// <summary>
        /// Floor for the reply timeout, in milliseconds; a command's own timeout counts only when
        /// it is longer.
        /// </summary>
        private const int MINIMUM_TIMEOUT = 8000;//8 sec

        #region fields

        /// <summary>
        /// Port names present when this object was built; OpenPort rejects any other name, so a
        /// port attached later needs a new instance.
        /// </summary>
        private List<string> serialPorts;
        SerialPort comPort = new SerialPort();
        private SerialPortParams _portParams;
        private PortStatusEventHandler portStatusChangedEvent;
        private readonly object portStatusChangedEventLock = new object();

        #endregion
        
        public SerialPortParams Params
        {
            get { return _portParams; }
            set { _portParams = value; }
        }

        public bool PortIsOpen
        {
            get { return comPort.IsOpen; }
        }
        public SerialPortComunication(SerialPortParams par)
            : this()
        {
            _portParams = par;
        }

        public SerialPortComunication()
        {
            serialPorts = new List<string>();
            string[] Ports = SerialPort.GetPortNames();
            for (int i = 0; i < Ports.Length; i++)
            {
                serialPorts.Add(Ports[i]);
            }
            // An infinite read timeout does not block here, because ReadByte is only called after
            // BytesToRead reports data.
            comPort.ReadTimeout = -1;
        }

        /// <summary>
        /// With chekIfOpened, sends command 1109 with counter 0 and accepts any received byte as
        /// proof that the device answers; an empty reply closes the port and returns false. Opened
        /// is raised only when the whole call succeeds, and closing after a failed probe raises no
        /// Closed event.
        /// </summary>
        public bool OpenPort(bool chekIfOpened, MainForm.ProtocolType protocol)
        {
            bool result = OpenPort();
            if (result)
            {
                if (chekIfOpened)
                {
                    WriteData("0", "1109");
                    PortDataResponse answer = ReadData("1109", protocol);
                    if (answer.Value.Length == 0)
                    {
                        if (comPort.IsOpen)
                        {
                            comPort.Close();
                        }
                        result = false;
                    }
                }
            }

            if (result)
            {
                OnPortStatusChangedEvent(new PortStatusEventArgs(PortStatusEventArgs.StatusType.Opened));
            }

            return result;
        }

        /// <summary>
        /// Closes the port first so the new settings apply, copies every parameter, then refuses an
        /// empty or unlisted port name before Open. Any exception, such as one from an invalid
        /// parameter value or null params, is swallowed and yields false. Raises no event.
        /// </summary>
        private bool OpenPort()
        {
            bool result = false;
            try
            {
                if (comPort.IsOpen)
                {
                    comPort.Close();
                }
                comPort.BaudRate = _portParams.BaudRate;
                comPort.DataBits = _portParams.DataBits;
                comPort.StopBits = _portParams.StopBits;
                comPort.Parity = _portParams.Parity;
                comPort.PortName = _portParams.PortName;
                comPort.Handshake = _portParams.HandshakeProp;
                comPort.DtrEnable = _portParams.Dtr;
                comPort.RtsEnable = _portParams.Rts;

                if (string.IsNullOrEmpty(_portParams.PortName) || !serialPorts.Contains(_portParams.PortName))
                {
                    return false;
                }
                comPort.Open();
                result = true;
            }
            catch (Exception exc)
            {
                
            }
            return result;
        }
        /// <summary>
        /// Raises Closed even when the port was already closed; if Close throws, it returns false
        /// and raises nothing.
        /// </summary>
        public bool ClosePort()
        {
            bool ret = false;
            try
            {
                if (comPort.IsOpen)
                {
                    comPort.Close();
                }
                ret = true;
                OnPortStatusChangedEvent(new PortStatusEventArgs(PortStatusEventArgs.StatusType.Closed));
            }
            catch (Exception exc)
            {
                
            }
            return ret;
        }
        /// <summary>
        /// The frame is STX, the counter padded to two digits, the character '0', the message, a
        /// two-digit checksum and ETX. A counter longer than two characters is sent unchanged. The
        /// frame bytes are returned even when the write failed.
        /// </summary>
        public byte[] WriteData(string counter, string msg)
        {
            if (!comPort.IsOpen)
            {
                // Uses the private overload, so an on-demand open raises no event and its result
                // is not checked.
                OpenPort();
            }

            char stxHex = Convert.ToChar(0X02);
            char etxHex = Convert.ToChar(0X03);
            char zero = Convert.ToChar(0x30);
            counter = counter.PadLeft(2, '0');
            int crc = 0;

            char[] counterArray = counter.ToCharArray();
            char[] mexarr = msg.ToCharArray();

            // The checksum adds 48 (the code of '0'), the counter's character codes and each
            // message character's CustomEncoding byte value, then keeps the last two decimal
            // digits. Example: counter "7" pads to "07", giving 48 + 48 + 55 = 151; with message
            // bytes summing to 200, the total 351 becomes "51".
            crc += Convert.ToInt32(zero);
            for (int i = 0; i < counterArray.Length; i++)
            {
                crc += Convert.ToInt32(counterArray[i]);
            }
            for (int i = 0; i < mexarr.Length; i++)
            {
                crc += CustomEncoding.GetByteFromChar(mexarr[i]);
            }

            crc %= 100;
            string finalMex = string.Format("{0}{1}{2}{3}{4}{5}", stxHex, counter, zero, msg, crc.ToString().PadLeft(2, '0'), etxHex);
            byte[] send = CustomEncoding.GetBytesFromString(finalMex);

            try
            {
                // Discards unread input so that leftover bytes are not taken as the reply to this
                // frame.
                if (comPort.BytesToRead > 0)
                {
                    comPort.ReadExisting();
                }
                comPort.Write(send, 0, send.Length);
            }
            catch (Exception exc)
            {
                
            }
            return send;
        }
        /// <summary>
        /// Returns the reply as decimal byte text (Value) and as labels plus characters for bytes
        /// of 30 or more (VerboseMessage); both are empty if nothing arrived.
        /// </summary>
        public PortDataResponse ReadData(string command,MainForm.ProtocolType prot)
        {
            bool ackRecognized = false;
            StringBuilder sbMeaning = new StringBuilder();
            StringBuilder sbValue = new StringBuilder();

            //GESTIONE TIMEOUT
            ProtocolCommand pCom = ProtocolCommandList.GetProtocolCommand(command);
            int timeoutMs = MINIMUM_TIMEOUT;
            bool responseOnTimeout = false;
            if (pCom != null)
            {
                // Example: a 7 s command timeout gives 7000 ms, so the 8000 ms floor applies; 20 s
                // gives 20000 ms.
                timeoutMs = Math.Max(MINIMUM_TIMEOUT, pCom.Timeout * 1000);
                responseOnTimeout = pCom.ResponseOnTimeout;
            }
            DateTime startTime = DateTime.Now;
            
            while (comPort.BytesToRead == 0)
            {
                Thread.Sleep(10);
                if (DateTime.Now.Subtract(startTime).TotalMilliseconds >= timeoutMs)
                    break;
            }
            // The first byte is only classified as ACK (6) or NAK (21); any other value goes into
            // Value with no label and no character.
            if (comPort.BytesToRead > 0)
            {
                short intOfByteRead = CustomEncoding.GetIntFromByte(comPort.ReadByte());
                sbValue.Append(intOfByteRead + " ");
                switch (intOfByteRead)
                {
                    case 6:
                        sbMeaning.Append("ACK ");
                        ackRecognized = true;
                        break;
                    case 21:
                        sbMeaning.Append("NAK ");
                        break;
                }
            }
            // The clock restarts here, so a silent device can cost two full timeouts. In the
            // standard branch, this one budget covers the rest of the frame, not each byte.
            startTime = DateTime.Now;
            if (prot == MainForm.ProtocolType.Standard)
            {
                bool readEtx = false;
                // Reads until ETX (3) arrives or the budget runs out with nothing pending.
                while (!readEtx)
                {

                    while (comPort.BytesToRead == 0)
                    {
                        Thread.Sleep(10);
                        if (DateTime.Now.Subtract(startTime).TotalMilliseconds >= timeoutMs)
                            break;
                    }

                    if (comPort.BytesToRead == 0)
                    {
                        break;
                    }

                    short intOfByteRead = CustomEncoding.GetIntFromByte(comPort.ReadByte());
                    sbValue.Append(intOfByteRead + " ");
                    switch (intOfByteRead)
                    {
                        case 2:
                            sbMeaning.Append("STX ");
                            break;
                        case 3:
                            sbMeaning.Append(" ETX");
                            readEtx = true;
                            break;
                    }
                    // Values from 30 upward, which excludes STX and ETX, are appended as
                    // characters.
                    if (intOfByteRead >= 30)
                    {
                        sbMeaning.Append(Convert.ToChar(intOfByteRead));
                    }
                }
            }
            else
                //qui non si legge l'etx
                if (prot == MainForm.ProtocolType.CustomDLL)
                {
                    // This mode seeks no ETX. After an ACK, the length comes from the command
                    // table; otherwise it is fixed at 5 bytes. An ACK for an unknown command, or
                    // any other protocol value, reads nothing past the first byte.
                    int dataRead = 0;
                    int retryTime = 0;
                    if (ackRecognized && pCom != null)
                    {
                        while ((dataRead < pCom.ResponseLength) && (DateTime.Now.Subtract(startTime).TotalMilliseconds < timeoutMs))
                        {
                            if (comPort.BytesToRead > 0)
                            {
                                retryTime = 0;
                                short intOfByteRead = CustomEncoding.GetIntFromByte(comPort.ReadByte());
                                dataRead++;
                                sbValue.Append(intOfByteRead + " ");
                                if (intOfByteRead >= 30)
                                {
                                    sbMeaning.Append(Convert.ToChar(intOfByteRead));
                                }
                            }
                            else
                            {
                                // With ResponseOnTimeout set, more than 10 consecutive empty 10 ms
                                // polls (about 110 ms of silence) end the read early; each
                                // received byte resets this count. Without it, the loop polls
                                // again at once until the length or the timeout is reached.
                                if (responseOnTimeout)
                                {
                                    retryTime++;
                                    Thread.Sleep(10);
                                    if (retryTime > 10)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!ackRecognized)
                        {
                            // Five bytes is the fixed read after a NAK, an unrecognised first byte
                            // or no first byte at all.
                            while ((dataRead < 5) && (DateTime.Now.Subtract(startTime).TotalMilliseconds < timeoutMs))
                            {
                                if (comPort.BytesToRead > 0)
                                {
                                    retryTime = 0;
                                    short intOfByteRead = CustomEncoding.GetIntFromByte(comPort.ReadByte());
                                    dataRead++;
                                    sbValue.Append(intOfByteRead + " ");
                                    if (intOfByteRead >= 30)
                                    {
                                        sbMeaning.Append(Convert.ToChar(intOfByteRead));
                                    }
                                }
                                else
                                {
                                    if (responseOnTimeout)
                                    {
                                        retryTime++;
                                        Thread.Sleep(10);
                                        if (retryTime > 10)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }           
            return new PortDataResponse(sbValue.ToString(), sbMeaning.ToString());
        }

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

        /// <summary>
        /// Copies the delegate under the lock and invokes it outside the lock, so handlers run on
        /// the caller's thread and can subscribe or unsubscribe without deadlock.
        /// </summary>
        protected virtual void OnPortStatusChangedEvent(PortStatusEventArgs e)
        {
            PortStatusEventHandler handler;
            lock (portStatusChangedEventLock)
            {
                handler = portStatusChangedEvent;
            }
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
