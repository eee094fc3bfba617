namespace Custom.DemoSF
{
    /// <summary>
    /// Holds a command string and how its response is expected: the length, whether a timeout still
    /// counts as a response, and the timeout value. The parameterless constructor leaves Command
    /// null, both ints zero and the flag false.
    /// </summary>
    public class ProtocolCommand
    {
        // These fields define the command and associated response and timeout
        private string command;
        private int responseLength;
        private bool responseOnTimeout;
        private int timeout;

        // The constructors for this class
        public ProtocolCommand()
        {}

        public ProtocolCommand(string cmd, int respLength, bool respOnTOut, int tOut)
        {
            // Set the param values to the associated fields
            command = cmd;
            responseLength = respLength;
            responseOnTimeout = respOnTOut;
            timeout = tOut;
        }

        // Properties for this class
        public string Command
        {
            get { return command; }
            set { command = value; }
        }

        public int ResponseLength
        {
            get { return responseLength; }
            set { responseLength = value; }
        }

        public bool ResponseOnTimeout
        {
            get { return responseOnTimeout; }
            set { responseOnTimeout = value; }
        }

        public int Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }
    }
}
