/*
 * Checks the round trip of DemoSF.ini: the window loads every setting into its controls and the
 * serial property grid when it opens, and writes them back when it closes. One test starts from a
 * full file and changes some values before closing. The other starts in an empty directory, checks
 * the defaults shown, and checks that a complete file with every section and key is created.
 */
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using Custom.DemoSF.Config;
using Xunit;

namespace Custom.DemoSF.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingsAreShownAtStartAndChangesAreWrittenAtClose()
        {
            TestWindow.UseNewWorkingDirectory();
            // The file is written as UTF-16 (Encoding.Unicode). Each section feeds one group of
            // controls: serial parameters, Ethernet address and port, general options, and file
            // logging.
            File.WriteAllText("DemoSF.ini",
                "[Serial]\r\nPortName=/dev/ttyUSB5\r\nBaudRate=9600\r\nParity=Even\r\nDataBits=8\r\n" +
                "StopBits=Two\r\nHandshake=XOnXOff\r\nDtr=True\r\nRts=False\r\n" +
                "[Ethernet]\r\nAddress=10.1.2.3\r\nPort=9200\r\n" +
                "[General]\r\nConnection=Ethernet\r\nProtocol=USBCOM\r\nEncoding=EstEurope\r\nCheckPrinter=True\r\n" +
                "[Log]\r\nLogRequest=False\r\nLogResponse=True\r\n", Encoding.Unicode);

            using (TestWindow window = new TestWindow())
            {
                // The grid's SelectedObject is the form's SerialPortParams, so it shows the loaded
                // serial values, and changes made to it reach the saved file.
                SerialPortParams serial = (SerialPortParams)window.Get<PropertyGrid>("pgSerial").SelectedObject;
                Assert.Equal("/dev/ttyUSB5", serial.PortName);
                Assert.Equal(9600, serial.BaudRate);
                Assert.Equal(Parity.Even, serial.Parity);
                Assert.Equal(8, serial.DataBits);
                Assert.Equal(StopBits.Two, serial.StopBits);
                Assert.Equal(Handshake.XOnXOff, serial.HandshakeProp);
                Assert.True(serial.Dtr);
                Assert.False(serial.Rts);
                // Connection=Ethernet selects rbEthernet and clears rbSerial, and the enum names
                // under Protocol and Encoding become the combo boxes' selected items.
                window.Do(delegate
                {
                    Assert.True(window.Get<RadioButton>("rbEthernet").Checked);
                    Assert.False(window.Get<RadioButton>("rbSerial").Checked);
                    Assert.Equal("10.1.2.3", window.Get<TextBox>("txtAddress").Text);
                    Assert.Equal("9200", window.Get<TextBox>("txtPort").Text);
                    Assert.Equal(MainForm.ProtocolType.USBCOM, window.Get<ComboBox>("cmbProtocol").SelectedItem);
                    Assert.Equal(EncodingTypeEnum.EstEurope, window.Get<ComboBox>("cmbEncoding").SelectedItem);
                    Assert.True(window.Get<CheckBox>("chkCheckPrinter").Checked);
                    Assert.False(window.Get<CheckBox>("chkLogRequest").Checked);
                    Assert.True(window.Get<CheckBox>("chkLogResponse").Checked);
                });
                // the code page read at start is in force, and a change of it too
                Assert.Equal(0xaa, CustomEncoding.GetByteFromChar('\u20ac'));

                // This is changed directly on the object from the test thread, unlike the controls
                // below, which are set through Invoke.
                serial.BaudRate = 4800;
                window.Do(delegate
                {
                    window.Get<RadioButton>("rbSerial").Checked = true;
                    window.Get<TextBox>("txtPort").Text = "9300";
                    window.Get<ComboBox>("cmbProtocol").SelectedItem = MainForm.ProtocolType.CustomDLL;
                    window.Get<ComboBox>("cmbEncoding").SelectedItem = EncodingTypeEnum.Standard;
                    window.Get<CheckBox>("chkLogRequest").Checked = true;
                });
                // Setting the combo box's item fires cmbEncoding_SelectedIndexChanged, wired in
                // the designer, so the code page changes while the window is still open.
                Assert.Equal(0xd5, CustomEncoding.GetByteFromChar('\u20ac'));
            }

            // The file is read after Dispose has closed the window, which is when the settings are
            // written. Parity stays Even because it was not changed.
            IniConfig ini = new IniConfig(Path.Combine(Directory.GetCurrentDirectory(), "DemoSF.ini"));
            Assert.Equal("4800", ini.IniReadValue("Serial", "BaudRate"));
            Assert.Equal("Even", ini.IniReadValue("Serial", "Parity"));
            Assert.Equal("9300", ini.IniReadValue("Ethernet", "Port"));
            Assert.Equal("Serial", ini.IniReadValue("General", "Connection"));
            Assert.Equal("CustomDLL", ini.IniReadValue("General", "Protocol"));
            Assert.Equal("Standard", ini.IniReadValue("General", "Encoding"));
            Assert.Equal("True", ini.IniReadValue("Log", "LogRequest"));
        }

        [Fact]
        public void NewSettingsFileGetsEveryKeyAndEmptyValuesKeepTheDefaults()
        {
            TestWindow.UseNewWorkingDirectory();
            using (TestWindow window = new TestWindow())
            {
                SerialPortParams serial = (SerialPortParams)window.Get<PropertyGrid>("pgSerial").SelectedObject;
                // With no DemoSF.ini the grid shows 19200 baud and odd parity, while rbSerial and
                // port 9100 stay as the designer sets them.
                Assert.Equal(19200, serial.BaudRate);
                Assert.Equal(Parity.Odd, serial.Parity);
                window.Do(delegate
                {
                    Assert.True(window.Get<RadioButton>("rbSerial").Checked);
                    Assert.Equal("9100", window.Get<TextBox>("txtPort").Text);
                });
            }

            string text = File.ReadAllText("DemoSF.ini");
            // Every key is written even when its value is empty, as PortName and Address are in a
            // new file.
            foreach (string key in new string[] { "[Serial]", "PortName=", "BaudRate=19200", "Parity=Odd", "DataBits=7",
                "StopBits=One", "Handshake=None", "Dtr=False", "Rts=True", "[Ethernet]", "Address=", "Port=9100",
                "[General]", "Connection=Serial", "Protocol=Standard", "Encoding=Standard", "CheckPrinter=False",
                "[Log]", "LogRequest=True", "LogResponse=False" })
            {
                Assert.Contains(key, text);
            }
        }
    }
}
