/*
 * Tests the Ethernet link's framing and reply reading over a loopback socket, plus the loading of
 * Command.cfg. Answer plays the printer: it accepts the link's connection and sends fixed bytes
 * from a second thread while ReadData waits, so each protocol's read rule can be checked. The file
 * test runs in a separate AppDomain because the command list is read once per process.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Custom.DemoSF.Tests
{
    public class ProtocolTests
    {
        [Fact]
        public void FrameHasPaddedCounterEncodedTextAndChecksum()
        {
            CustomEncoding.InitializeCustomEncoding(EncodingTypeEnum.Standard);
            // WriteData returns the bytes it builds, so the frame is checked here without
            // connecting.
            byte[] sent = new EthernetPortComunication().WriteData("5", "A\u20ac");
            // checksum: ('0' + '0' + '5' + 'A' + 0xd5) % 100 = 427 % 100 = 27
            Assert.Equal(new byte[] { 2, (byte)'0', (byte)'5', (byte)'0', (byte)'A', 0xd5, (byte)'2', (byte)'7', 3 }, sent);
        }

        private static PortDataResponse Answer(byte[] answer, string command, MainForm.ProtocolType protocol, int delay = 0)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                EthernetPortComunication link = new EthernetPortComunication("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
                Assert.True(link.Connect());
                using (Socket peer = listener.AcceptSocket())
                {
                    // The reply is sent from another thread after delay milliseconds, so ReadData
                    // is already waiting when the bytes arrive.
                    Thread printer = new Thread(delegate() { Thread.Sleep(delay); peer.Send(answer); });
                    printer.Start();
                    PortDataResponse response = link.ReadData(command, protocol);
                    printer.Join();
                    link.CloseConnection();
                    return response;
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void AnswersAreReadToEtxOrToTheCommandLengthAndNakIsShown()
        {
            // USBCOM reads up to the ETX and leaves the trailing ACK unread. Value lists each byte
            // in decimal followed by a space, and VerboseMessage names control bytes and shows the
            // rest as text.
            PortDataResponse framed = Answer(new byte[] { 6, 2, 48, 49, 48, 65, 49, 48, 3, 6 }, "1109", MainForm.ProtocolType.USBCOM);
            Assert.Equal("6 2 48 49 48 65 49 48 3 ", framed.Value);
            Assert.Equal("ACK STX 010A10 ETX", framed.VerboseMessage);

            // 1109 answers 5 bytes after the ACK
            PortDataResponse fixedLength = Answer(new byte[] { 6, 65, 66, 67, 68, 69, 70 }, "1109", MainForm.ProtocolType.CustomDLL);
            // CustomDLL reads the command's fixed length instead, so byte 70, the sixth after the
            // ACK, is never read.
            Assert.Equal("6 65 66 67 68 69 ", fixedLength.Value);
            Assert.Equal("ACK ABCDE", fixedLength.VerboseMessage);

            // 1002 answers on timeout, so the NAK is not followed by a wait
            PortDataResponse nak = Answer(new byte[] { 21 }, "1002", MainForm.ProtocolType.CustomDLL);
            Assert.Equal("21 ", nak.Value);
            Assert.Equal("NAK ", nak.VerboseMessage);
        }

        [Fact]
        public void CommandFileOverridesTheBuiltInList()
        {
            TestWindow.UseNewWorkingDirectory();
            // The first two lines are a comment and a header row. The flag for 1002 is yes, which
            // the assertions below show is read as false.
            File.WriteAllText("Command.cfg", "// code length [true|false] [timeout]\r\nCODE LENGTH FLAG TIMEOUT\r\n1109 12 true 3\r\n1002 4 yes 10\r\n");
            // the list is read once a process: read it in a new AppDomain
            AppDomain domain = AppDomain.CreateDomain("Command.cfg", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // DoCallBack runs ReadCommands inside the new domain, and the results come back as
                // strings through SetData and GetData.
                domain.DoCallBack(ReadCommands);
                Assert.Equal("12 True 3", domain.GetData("1109"));
                // 1001 is not in the file, so its values come from the built-in list.
                Assert.Equal("10 False 7", domain.GetData("1001"));
                Assert.Equal("4 False 10", domain.GetData("1002"));
                // 1002 waits its 10 s, past the 8 s minimum, for an ACK that comes after 9 s
                Assert.Equal("6 ", domain.GetData("answer"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void ReadCommands()
        {
            foreach (string code in new string[] { "1109", "1001", "1002" })
            {
                ProtocolCommand command = ProtocolCommandList.GetProtocolCommand(code);
                AppDomain.CurrentDomain.SetData(code, string.Format("{0} {1} {2}", command.ResponseLength, command.ResponseOnTimeout, command.Timeout));
            }
            // This uses a 9000 ms delay with the Standard protocol, so the ACK arrives while the
            // link is waiting on the timeout of command 1002.
            AppDomain.CurrentDomain.SetData("answer", Answer(new byte[] { 6 }, "1002", MainForm.ProtocolType.Standard, 9000).Value);
        }
    }
}
