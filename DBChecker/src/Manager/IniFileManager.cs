using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace DBChecker.Manager
{
    public class IniFileManager : IIniFileManager
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileString(string Section, string Key,
           string Value, StringBuilder Result, int Size, string Path);

        /// <summary>
        /// Returns an empty string, not defaultValue, when section or key is blank; defaultValue
        /// applies when the file is missing or the entry is absent from it.
        /// </summary>
        public string ReadEntry(string iniFilePath, string section, string key, string defaultValue)
        {
            if (File.Exists(iniFilePath) == false)
            {
                return defaultValue;
            }

            if (string.IsNullOrWhiteSpace(section) || string.IsNullOrWhiteSpace(key))
            {
                return string.Empty;
            }

            // Values longer than 254 characters come back truncated, because the buffer holds 255
            // characters including the terminator.
            StringBuilder value = new StringBuilder(255);
            GetPrivateProfileString(section, key, defaultValue ?? string.Empty, value, 255, iniFilePath);
            return value.ToString();
        }
    }
}
