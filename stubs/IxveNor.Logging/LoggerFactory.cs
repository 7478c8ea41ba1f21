// Stand-in for the maker's logging library IxveNor.Logging (not part of this repository).
using System;
using System.IO;

namespace IxveNor.Logging
{
    public class LoggerFactory
    {
        private readonly LoggerFactoryConfiguration configuration;

        public LoggerFactory(LoggerFactoryConfiguration configuration)
        {
            this.configuration = configuration;
        }

        /// <summary>Creates a logger writing into the configured folder, which is created when missing.</summary>
        public ILogger CreateLogger(string categoryName)
        {
            configuration.LogFileDirectory.Create();
            var now = DateTime.Now;
            var fileName = configuration.ShouldCreateSingleFile
                ? $"{configuration.ApplicationName}_{now:yyyyMMdd_HHmmss_fff}.log"
                : $"{configuration.ApplicationName}_{now:yyyyMMdd}.log";
            return new FileLogger(Path.Combine(configuration.LogFileDirectory.FullName, fileName), categoryName);
        }
    }
}
