/*
 * Plain settings holder that SerialPortComunication's private OpenPort copies onto its SerialPort.
 * Defaults are 19200 baud, 7 data bits, odd parity, one stop bit, RTS on, DTR off and handshake
 * None. Setters do no validation, so an invalid value shows up as a failed open when OpenPort
 * assigns it.
 */
using System.IO.Ports;

namespace Custom.DemoSF
{
    public class SerialPortParams
    {
        private Handshake _handshake;
        private bool _dtr;
        private int _baudRate = 19200;
        private Parity _parity = Parity.Odd;
        private StopBits _stopBits = StopBits.One;
        private int _dataBits = 7;
        /// <summary>
        /// Stays empty until set, and OpenPort refuses an empty name.
        /// </summary>
        private string _portName = string.Empty;
        private bool _rts = true;

        public SerialPortParams()
        { }

        public int BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; }
        }

        public Parity Parity
        {
            get { return _parity; }
            set { _parity = value; }
        }

        public StopBits StopBits
        {
            get { return _stopBits; }
            set { _stopBits = value; }
        }

        public int DataBits
        {
            get { return _dataBits; }
            set { _dataBits = value; }
        }

        public string PortName
        {
            get { return _portName; }
            set { _portName = value; }
        }

        public Handshake HandshakeProp
        {
            get { return _handshake; }
            set { _handshake = value; }
        }

        public bool Dtr                                 
        {
            get { return _dtr; }
            set { _dtr = value; }
        }

        public bool Rts
        {
            get { return _rts; }
            set { _rts = value; }
        }
    }
}
