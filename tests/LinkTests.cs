/*
 * Drives the window end to end against the stub printer process. Each test picks a link in the
 * controls, opens it, sends command 1109, checks the sent and received bytes in the log box and
 * closes again. The Ethernet test also checks the report on an empty address, that a link object
 * can reconnect after closing, and what lands in DemoSFLog.txt. The serial test reaches the stub
 * through a device path and turns on the printer check.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Custom.DemoSF.Tests
{
    /// <summary>
    /// The links as a user runs them from the window, against stubs/printer.py.
    /// </summary>
    public class LinkTests
    {
        /// <summary>
        /// This is the log text for the stub's reply to 1109, with the control bytes named.
        /// </summary>
        private const string ANSWER_1109 = "ACK STX 010110948 ETX";

        private static void SendAndClose(TestWindow window)
        {
            // Both the edit and the click run on the UI thread through Invoke, since the form's
            // controls belong to that thread.
            window.Do(delegate { window.Get<TextBox>("txtCommand").Text = "1109"; window.Get<Button>("btnSend").PerformClick(); });
            string log = window.WaitForLog(ANSWER_1109);
            // The first frame is STX, counter 01, a 0, the command digits, then checksum 48 from
            // (48+49+48+49+49+48+57) % 100 = 348 % 100, then ETX. The reply repeats it behind an
            // ACK (6).
            Assert.Contains("Sent - 2 48 49 48 49 49 48 57 52 56 3", log);
            Assert.Contains("Received - 6 2 48 49 48 49 49 48 57 52 56 3", log);
            Assert.Contains("Answer - " + ANSWER_1109, log);

            window.Do(delegate { window.Get<Button>("btnClose").PerformClick(); });
            Assert.Equal("Closed", window.Do(() => window.Get<Label>("lblStatus").Text));
            Assert.True(window.Do(() => window.Get<Button>("btnOpen").Enabled));
        }

        [Fact]
        public void EthernetLinkReportsAnEmptyAddressThenOpensSendsAndCloses()
        {
            TestWindow.UseNewWorkingDirectory();
            using (Printer printer = new Printer(null))
            using (TestWindow window = new TestWindow())
            {
                window.Do(delegate
                {
                    window.Get<RadioButton>("rbEthernet").Checked = true;
                    window.Get<Button>("btnOpen").PerformClick();
                });
                // With no address the open fails: the log gets an Open entry and the status label
                // stays Closed.
                Assert.Contains("Open - ", window.WaitForLog("Open - "));
                Assert.Equal("Closed", window.Do(() => window.Get<Label>("lblStatus").Text));

                window.Do(delegate
                {
                    window.Get<TextBox>("txtAddress").Text = "127.0.0.1";
                    window.Get<TextBox>("txtPort").Text = printer.Port.ToString();
                    window.Get<ComboBox>("cmbProtocol").SelectedItem = MainForm.ProtocolType.USBCOM;
                    window.Get<CheckBox>("chkLogResponse").Checked = true;
                    window.Get<Button>("btnOpen").PerformClick();
                });
                Assert.Equal("Opened", window.Do(() => window.Get<Label>("lblStatus").Text));
                Assert.True(window.Do(() => window.Get<Button>("btnSend").Enabled));
                SendAndClose(window);

                // the same link opens again after it is closed
                EthernetPortComunication link = new EthernetPortComunication("127.0.0.1", printer.Port);
                Assert.True(link.Connect() && link.CloseConnection() && link.Connect());
                link.CloseConnection();
            }

            // The file is read after the window has closed. Request logging was left at its
            // default, while response logging was switched on above.
            string fileLog = File.ReadAllText("DemoSFLog.txt");
            Assert.Contains("Request 1: 1109", fileLog);
            Assert.Contains("Response 1: " + ANSWER_1109, fileLog);
        }

        [Fact]
        public void SerialLinkChecksThePrinterOnOpenSendsAndCloses()
        {
            TestWindow.UseNewWorkingDirectory();
            using (Printer printer = new Printer("/dev/ttyUSB77"))
            using (TestWindow window = new TestWindow())
            {
                ((SerialPortParams)window.Get<PropertyGrid>("pgSerial").SelectedObject).PortName = "/dev/ttyUSB77";
                window.Do(delegate
                {
                    window.Get<CheckBox>("chkCheckPrinter").Checked = true;
                    window.Get<Button>("btnOpen").PerformClick();
                });
                Assert.Equal("Opened", window.Do(() => window.Get<Label>("lblStatus").Text));
                SendAndClose(window);
            }
        }
    }
}
