/*
 * Reads a single value, given by section and key, from an INI file, and falls back to the supplied
 * default.
 */
namespace DBChecker.Manager
{
    public interface IIniFileManager
    {
        string ReadEntry(string iniFilePath, string section, string key, string defaultValue);
    }
}
