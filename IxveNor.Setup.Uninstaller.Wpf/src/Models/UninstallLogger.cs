namespace IxveNor.Setup.Uninstaller.Wpf.Models
{
    using System.IO;
    using IxveNor.Logging;
    using IxveNor.Setup.Manager.Models.Runtime;
    using IxveNor.Setup.Models;
    using IxveNor.Setup.Models.Interfaces;

    /// <summary>
    /// To model the uninstall logger.
    /// </summary>
    public class UninstallLogger : SetupLogger
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UninstallLogger"/> class.
        /// </summary>
        /// <param name="loggingDirectory">The directory where the log files should be written.</param>
        public UninstallLogger(IComparablePath loggingDirectory)
            : base(loggingDirectory)
        {
        }

        /// <summary>
        /// Gets the current logging file name.
        /// </summary>
        /// <returns>Returns the logging file name.</returns>
        protected override string GetLoggerFileName()
        {
            // The cast assumes Logger was created by CreateLogger below; any other ILogger gives
            // null here and a NullReferenceException.
            return (this.Logger as IxveNor.Logging.ILogger).FileName;
        }

        /// <summary>
        /// Builds the logger based on the runtime configuration.
        /// </summary>
        /// <param name="loggingDirectory">The directory where the log files should be written.</param>
        /// <returns>The logger to use.</returns>
        protected override Microsoft.Extensions.Logging.ILogger CreateLogger(IComparablePath loggingDirectory)
        {
            // Create a native file path.
            var logFileDirectory = new DirectoryInfo(loggingDirectory.ToString());

            // ShouldCreateSingleFile keeps the whole uninstall in one file, so GetProtocollPath
            // can return one path for the full protocol.
            var loggerFactory = new IxveNor.Logging.LoggerFactory(new LoggerFactoryConfiguration { ApplicationName = "Uninstall", LogFileDirectory = logFileDirectory, ShouldCreateSingleFile = true });
            // A null category name is passed explicitly; the cast picks the string overload.
            IxveNor.Logging.ILogger logger = loggerFactory.CreateLogger((string)null);

            // Debug is set here so all debug messages of the uninstall reach the file.
            logger.SetMinimumLogLevel(IxveNor.Logging.LogLevel.Debug);

            return logger;
        }

        /// <summary>
        /// Gets the full path to the user protocol.
        /// </summary>
        /// <returns>Returns the full path to the user protocol.</returns>
        public override ComparablePath GetProtocollPath()
        {
            // The protocol path is the logger's own file, so it depends on CreateLogger having
            // produced a IxveNor logger.
            return new ComparablePath(this.GetLoggerFileName());
        }
    }
}
