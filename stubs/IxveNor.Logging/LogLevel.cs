// Stand-in for the maker's logging library IxveNor.Logging (not part of this repository).
namespace IxveNor.Logging
{
    /// <summary>Same order as Microsoft.Extensions.Logging.LogLevel.</summary>
    public enum LogLevel
    {
        Trace,
        Debug,
        Information,
        Warning,
        Error,
        Critical,
        None,
    }
}
