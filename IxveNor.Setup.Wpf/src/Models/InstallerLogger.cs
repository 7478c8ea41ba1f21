/*
 * Logs the setup run through the IxveNor.Logging factory into one file in the given directory and
 * reports that file as the protocol path. CreateLogger builds the logger with the current
 * LogLevel. ChangeLogLevel and GetLoggerFileName cast the inherited Logger to the IxveNor.Logging
 * ILogger to lower its minimum level or to read its file name.
 */
using IxveNor.Logging;
using IxveNor.Setup.Manager.Models.Runtime;
using System.IO;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Wpf.Models
{
    public class InstallerLogger : SetupLogger
    {
        public InstallerLogger(IComparablePath loggingDirectory)
            : base(loggingDirectory)
        {

        }
        private LogLevel LogLevel { get; set; } = LogLevel.Debug;

        public void ChangeLogLevel(Microsoft.Extensions.Logging.LogLevel logLevel)
        {
            // Only a Debug request has any effect; any other level leaves both the stored level
            // and the logger unchanged.
            if (logLevel == Microsoft.Extensions.Logging.LogLevel.Debug)
            {
                LogLevel = LogLevel.Debug;
                (Logger as ILogger).SetMinimumLogLevel(LogLevel.Debug);
            }
        }

        protected override string GetLoggerFileName()
        {
            return (Logger as ILogger).FileName;
        }

        protected override Microsoft.Extensions.Logging.ILogger CreateLogger(IComparablePath loggingDirectory)
        {
            var configuration = new LoggerFactoryConfiguration()
            {
                ApplicationName = "Setup",
                LogFileDirectory = new DirectoryInfo(loggingDirectory.ToString()),
                ShouldCreateSingleFile = true
            };

            var factory = new LoggerFactory(configuration);
            var logInstance = factory.CreateLogger((string) null);
            logInstance.SetMinimumLogLevel(LogLevel);
            return logInstance;
        }

        public override ComparablePath GetProtocollPath()
        {
            return new ComparablePath(this.GetLoggerFileName());
        }
    }
}
