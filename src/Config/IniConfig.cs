/*
 * Reads and writes INI key/value pairs through the Win32 private-profile functions. The
 * constructor goes through the Path setter, so the file exists before any read or write: it is
 * created empty if missing.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

namespace Custom.DemoSF.Config
{
    public class IniConfig
    {
        [DllImport("KERNEL32.DLL",
        CharSet = CharSet.Unicode, EntryPoint = "GetPrivateProfileStringW",
        CallingConvention = CallingConvention.StdCall, ExactSpelling = true,
        SetLastError = true)]
        private static extern int GetPrivateProfileString(
          string lpSection, string lpKey, string lpDefault,
          StringBuilder lpReturnString, int nSize, string lpFileName);

        [DllImport("KERNEL32.DLL",
        CharSet = CharSet.Unicode, EntryPoint = "WritePrivateProfileStringW",
        CallingConvention = CallingConvention.StdCall, ExactSpelling = true,
        SetLastError = true)]
        private static extern int WritePrivateProfileString(
          string lpSection, string lpKey, string lpValue, string lpFileName);
        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                // An absent file is created empty with Encoding.Unicode (UTF-16) before the path
                // is stored.
                if (!File.Exists(value))
                {
                    File.WriteAllText(value, "", System.Text.Encoding.Unicode);
                }
                _path = value;
            }
        }

        private string _path = string.Empty;

        public IniConfig(string iniPath)
        {
            Path = iniPath;
        }

        public void IniWriteValue(string section, string key, string value)
        {
            WritePrivateProfileString(section, key, value, Path);
        }

        public string IniReadValue(string section, string key)
        {
            // Values longer than 1022 characters are cut off, because the buffer also holds the
            // terminating null; a missing section or key yields an empty string.
            const int SIZE = 1023;
            StringBuilder strResult = new StringBuilder(SIZE);
            GetPrivateProfileString(section, key, string.Empty, strResult, SIZE, Path);
            return strResult.ToString();
        }
    }
}
