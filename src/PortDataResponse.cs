/*
 * Immutable pair of strings from a serial read: the raw bytes as decimal text and a readable
 * rendering, both empty by default.
 */
namespace Custom.DemoSF
{
    public class PortDataResponse
    {
        private string _value = string.Empty;
        private string _mex = string.Empty;

        public PortDataResponse()
        {
        }

        public PortDataResponse(string value, string message)
            : this()
        {
            _value = value;
            _mex = message;
        }

        public string Value
        {
            get { return _value; }
        }

        public string VerboseMessage
        {
            get { return _mex; }
        }
    }
}
