// Stand-in for the maker's logging library IxveNor.Logging (not part of this repository).
namespace IxveNor.Logging
{
    /// <summary>A logger that writes into one file.</summary>
    public interface ILogger : Microsoft.Extensions.Logging.ILogger
    {
        string FileName { get; }

        void SetMinimumLogLevel(LogLevel level);
    }
}
