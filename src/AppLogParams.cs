/*
 * Holds logging options with no validation: the log level starts at 0, request logging starts
 * enabled and response logging starts disabled.
 */
using Custom.DemoSF.Config;

namespace Custom.DemoSF
{
    public class AppLogParams
    {
        private int _logLevel;
        private bool _logResponse = false;
        private bool _logRequest = true;

        public AppLogParams() { }

        public int LogLevel
        {
            get { return _logLevel; }
            set { _logLevel = value; }
        }

        public bool LogRequestEnabled
        {
            get { return _logRequest; }
            set { _logRequest = value; }
        }

        public bool LogResponseEnabled
        {
            get { return _logResponse; }
            set { _logResponse = value; }
        }
    }
}
