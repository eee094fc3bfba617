/*
 * Windows form that lets a user pick a serial or Ethernet link, open it, send typed commands and
 * show each reply in a log box. Settings are read from an INI file in the current directory when
 * the form loads and written back when it closes. Serial parameters are edited through a property
 * grid bound to the same object that is saved and handed to the serial port. Opening clears both
 * port fields and creates one, and that port's status event enables or disables the buttons.
 * Sending runs on a thread pool worker that reads the port fields set when opening and the log
 * flags set by the check boxes.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using Custom.DemoSF.Config;

namespace Custom.DemoSF
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Listed in the protocol combo box, passed to the serial port's open call and to every
        /// read, and saved in the INI file by name.
        /// </summary>
        public enum ProtocolType
        {
            Standard,
            CustomDLL,
            USBCOM
        }

        private const string INI_FILE_NAME = "DemoSF.ini";

        #region fields

        /// <summary>
        /// Shown in the property grid by LoadSettings, so edits in the grid change this object,
        /// which SaveSettings writes and btnOpen passes to the serial port.
        /// </summary>
        private SerialPortParams _serialParams = new SerialPortParams();
        private AppLogParams _logParams = new AppLogParams();
        private SerialPortComunication _serialPort;
        private EthernetPortComunication _ethernetPort;
        /// <summary>
        /// Kept in the range 0 to 99 by btnSend_Click.
        /// </summary>
        private int _counter;

        #endregion

        public MainForm()
        {
            InitializeComponent();

            // The combo boxes hold the enum values themselves, so SelectedItem can be cast back
            // and set straight from a parsed value.
            foreach (ProtocolType protocol in Enum.GetValues(typeof(ProtocolType)))
            {
                cmbProtocol.Items.Add(protocol);
            }
            foreach (EncodingTypeEnum encoding in Enum.GetValues(typeof(EncodingTypeEnum)))
            {
                cmbEncoding.Items.Add(encoding);
            }
        }

        private ProtocolType SelectedProtocol
        {
            // Unboxing fails while nothing is selected, as before LoadSettings has run.
            get { return (ProtocolType)cmbProtocol.SelectedItem; }
        }

        #region settings

        private IniConfig OpenSettings()
        {
            // The path follows the current directory at call time; load and save both call this,
            // so they share one file while that directory is unchanged.
            return new IniConfig(Path.Combine(Directory.GetCurrentDirectory(), INI_FILE_NAME));
        }

        /// <summary>
        /// Reads a value of the settings file; false when it is empty, so that the default stays.
        /// </summary>
        private static bool ReadSetting(IniConfig ini, string section, string key, out string value)
        {
            value = ini.IniReadValue(section, key);
            return value.Length > 0;
        }

        private static T ParseEnum<T>(string value)
        {
            // Enum.Parse matches names case-sensitively and throws on an unknown name;
            // SaveSettings writes names with ToString, so saved values read back.
            return (T)Enum.Parse(typeof(T), value);
        }

        private void LoadSettings()
        {
            IniConfig ini = OpenSettings();
            string value;
            // Defaults for protocol and encoding are held here and applied to the combo boxes
            // after all keys are read.
            ProtocolType protocol = ProtocolType.Standard;
            EncodingTypeEnum encoding = EncodingTypeEnum.Standard;

            if (ReadSetting(ini, "Serial", "PortName", out value)) _serialParams.PortName = value;
            if (ReadSetting(ini, "Serial", "BaudRate", out value)) _serialParams.BaudRate = int.Parse(value);
            if (ReadSetting(ini, "Serial", "Parity", out value)) _serialParams.Parity = ParseEnum<Parity>(value);
            if (ReadSetting(ini, "Serial", "DataBits", out value)) _serialParams.DataBits = int.Parse(value);
            if (ReadSetting(ini, "Serial", "StopBits", out value)) _serialParams.StopBits = ParseEnum<StopBits>(value);
            if (ReadSetting(ini, "Serial", "Handshake", out value)) _serialParams.HandshakeProp = ParseEnum<Handshake>(value);
            if (ReadSetting(ini, "Serial", "Dtr", out value)) _serialParams.Dtr = bool.Parse(value);
            if (ReadSetting(ini, "Serial", "Rts", out value)) _serialParams.Rts = bool.Parse(value);
            if (ReadSetting(ini, "Ethernet", "Address", out value)) txtAddress.Text = value;
            if (ReadSetting(ini, "Ethernet", "Port", out value)) txtPort.Text = value;
            // Any stored text other than "Ethernet", such as "Serial", leaves rbEthernet
            // unchecked.
            if (ReadSetting(ini, "General", "Connection", out value)) rbEthernet.Checked = value == "Ethernet";
            if (ReadSetting(ini, "General", "Protocol", out value)) protocol = ParseEnum<ProtocolType>(value);
            if (ReadSetting(ini, "General", "Encoding", out value)) encoding = ParseEnum<EncodingTypeEnum>(value);
            if (ReadSetting(ini, "General", "CheckPrinter", out value)) chkCheckPrinter.Checked = bool.Parse(value);
            if (ReadSetting(ini, "Log", "LogRequest", out value)) _logParams.LogRequestEnabled = bool.Parse(value);
            if (ReadSetting(ini, "Log", "LogResponse", out value)) _logParams.LogResponseEnabled = bool.Parse(value);

            // Setting the encoding combo changes its index from -1, which raises
            // cmbEncoding_SelectedIndexChanged and so sets up CustomEncoding with the loaded
            // value.
            pgSerial.SelectedObject = _serialParams;
            cmbProtocol.SelectedItem = protocol;
            cmbEncoding.SelectedItem = encoding;
            chkLogRequest.Checked = _logParams.LogRequestEnabled;
            chkLogResponse.Checked = _logParams.LogResponseEnabled;
        }

        private void SaveSettings()
        {
            IniConfig ini = OpenSettings();

            ini.IniWriteValue("Serial", "PortName", _serialParams.PortName);
            ini.IniWriteValue("Serial", "BaudRate", _serialParams.BaudRate.ToString());
            ini.IniWriteValue("Serial", "Parity", _serialParams.Parity.ToString());
            ini.IniWriteValue("Serial", "DataBits", _serialParams.DataBits.ToString());
            ini.IniWriteValue("Serial", "StopBits", _serialParams.StopBits.ToString());
            ini.IniWriteValue("Serial", "Handshake", _serialParams.HandshakeProp.ToString());
            ini.IniWriteValue("Serial", "Dtr", _serialParams.Dtr.ToString());
            ini.IniWriteValue("Serial", "Rts", _serialParams.Rts.ToString());
            ini.IniWriteValue("Ethernet", "Address", txtAddress.Text);
            ini.IniWriteValue("Ethernet", "Port", txtPort.Text);
            // Read back by LoadSettings only by comparing with "Ethernet".
            ini.IniWriteValue("General", "Connection", rbEthernet.Checked ? "Ethernet" : "Serial");
            ini.IniWriteValue("General", "Protocol", SelectedProtocol.ToString());
            // Taken from CustomEncoding rather than the combo; the combo's handler keeps both
            // equal.
            ini.IniWriteValue("General", "Encoding", CustomEncoding.EncodingType.ToString());
            ini.IniWriteValue("General", "CheckPrinter", chkCheckPrinter.Checked.ToString());
            ini.IniWriteValue("Log", "LogRequest", _logParams.LogRequestEnabled.ToString());
            ini.IniWriteValue("Log", "LogResponse", _logParams.LogResponseEnabled.ToString());
        }

        #endregion

        #region form events

        private void MainForm_Load(object sender, EventArgs e)
        {
            LoadSettings();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveSettings();
        }

        private void cmbEncoding_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A static setting, so the change applies to all later encoding and decoding, not only
            // to this form.
            CustomEncoding.EncodingType = (EncodingTypeEnum)cmbEncoding.SelectedItem;
            CustomEncoding.InitializeCustomEncoding(CustomEncoding.EncodingType);
        }

        private void chkLogRequest_CheckedChanged(object sender, EventArgs e)
        {
            _logParams.LogRequestEnabled = chkLogRequest.Checked;
        }

        private void chkLogResponse_CheckedChanged(object sender, EventArgs e)
        {
            _logParams.LogResponseEnabled = chkLogResponse.Checked;
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            try
            {
                bool opened;
                // Both fields are cleared so the non-null test in btnClose and SendCommand picks
                // the link created here; if construction throws, both stay null.
                _serialPort = null;
                _ethernetPort = null;
                if (rbSerial.Checked)
                {
                    _serialPort = new SerialPortComunication(_serialParams);
                    _serialPort.PortStatusChangedEvent += new PortStatusEventHandler(Port_PortStatusChangedEvent);
                    opened = _serialPort.OpenPort(chkCheckPrinter.Checked, SelectedProtocol);
                }
                else
                {
                    // Non-numeric port text makes int.Parse throw, which the catch below logs and
                    // shows.
                    _ethernetPort = new EthernetPortComunication(txtAddress.Text, int.Parse(txtPort.Text));
                    _ethernetPort.PortStatusChangedEvent += new PortStatusEventHandler(Port_PortStatusChangedEvent);
                    opened = _ethernetPort.Connect();
                }
                // A failed open only prints a message; the port field stays set, and buttons
                // change only through the status event.
                if (!opened)
                {
                    AppLog.DisplayMessage("Open", "The link could not be opened", txtLog);
                }
            }
            catch (Exception exc)
            {
                AppLog.LogMessageOnFile(exc);
                AppLog.DisplayMessage("Open", exc.Message, txtLog);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // The serial link is closed when its field is set, otherwise the Ethernet one.
            if (_serialPort != null)
            {
                _serialPort.ClosePort();
            }
            else
            {
                _ethernetPort.CloseConnection();
            }
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            // Wraps after 99, so the sequence runs 1, 2, ... 99, 0, 1; the first send uses "1".
            _counter = (_counter + 1) % 100;
            string counter = _counter.ToString();
            string command = txtCommand.Text;
            // Counter, text and protocol are read here on the UI thread so the worker uses the
            // values at click time, even if the controls change later.
            ProtocolType protocol = SelectedProtocol;
            ThreadPool.QueueUserWorkItem(delegate { SendCommand(counter, command, protocol); });
        }

        private void Port_PortStatusChangedEvent(object sender, PortStatusEventArgs e)
        {
            // Every status other than Opened counts as closed: Open is enabled and Close and Send
            // are disabled.
            bool opened = e.Status == PortStatusEventArgs.StatusType.Opened;
            lblStatus.Text = e.Status.ToString();
            btnOpen.Enabled = !opened;
            btnClose.Enabled = opened;
            btnSend.Enabled = opened;
        }

        #endregion

        /// <summary>
        /// Sends the command on the open link and shows the answer; runs off the UI thread.
        /// </summary>
        private void SendCommand(string counter, string command, ProtocolType protocol)
        {
            try
            {
                // The code is at most the first four characters: "AB" gives "AB", "ABCDEF" gives
                // "ABCD", and an empty command gives an empty code.
                string code = command.Substring(0, Math.Min(4, command.Length));
                if (_logParams.LogRequestEnabled)
                {
                    AppLog.LogMessageOnFile(string.Format("Request {0}: {1}", counter, command));
                }
                // The serial link is used when its field is set, otherwise the Ethernet one, the
                // same choice as in btnClose_Click.
                byte[] sent = _serialPort != null ? _serialPort.WriteData(counter, command) : _ethernetPort.WriteData(counter, command);
                AppLog.DisplayMessage("Sent", sent, txtLog);

                // The reply is read after the write, with the code and the protocol captured at
                // click time.
                PortDataResponse answer = _serialPort != null ? _serialPort.ReadData(code, protocol) : _ethernetPort.ReadData(code, protocol);
                AppLog.DisplayLogData("Received", answer, txtLog);
                AppLog.DisplayMessage("Answer", answer.VerboseMessage, txtLog);
                if (_logParams.LogResponseEnabled)
                {
                    AppLog.LogMessageOnFile(string.Format("Response {0}: {1}", counter, answer.VerboseMessage));
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and shown here rather than rethrown, since an exception left
                // unhandled on a pool thread would end the process.
                AppLog.LogMessageOnFile(exc);
                AppLog.DisplayMessage("Send", exc.Message, txtLog);
            }
        }
    }
}
