// Stand-in for the maker's logging library IxveNor.Logging (not part of this repository).
using System;
using System.IO;

namespace IxveNor.Logging
{
    internal class FileLogger : ILogger
    {
        private readonly string categoryName;
        private LogLevel minimumLevel = LogLevel.Information;

        public FileLogger(string fileName, string categoryName)
        {
            FileName = fileName;
            this.categoryName = categoryName;
        }

        public string FileName { get; }

        public void SetMinimumLogLevel(LogLevel level)
        {
            minimumLevel = level;
        }

        public bool IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel)
        {
            return (int)logLevel >= (int)minimumLevel && logLevel != Microsoft.Extensions.Logging.LogLevel.None;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            return null;
        }

        public void Log<TState>(Microsoft.Extensions.Logging.LogLevel logLevel, Microsoft.Extensions.Logging.EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (!IsEnabled(logLevel))
                return;

            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{logLevel}] {categoryName}{(categoryName == null ? "" : ": ")}{formatter(state, exception)}";
            if (exception != null)
                line += Environment.NewLine + exception;
            lock (this)
            {
                File.AppendAllText(FileName, line + Environment.NewLine);
            }
        }
    }
}
