// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Interfaces;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Manager.Models.Runtime
{
    /// <summary>The log file of a setup run and the protocol shown to the user.</summary>
    public abstract class SetupLogger : ILogger, IUserProtocollLogger
    {
        private readonly List<Func<string>> userProtocoll = new List<Func<string>>();
        private Action<Func<string>> addProtocoll;

        protected SetupLogger(IComparablePath loggingDirectory)
        {
            Logger = CreateLogger(loggingDirectory);
        }

        protected ILogger Logger { get; private set; }

        protected abstract string GetLoggerFileName();

        protected abstract ILogger CreateLogger(IComparablePath loggingDirectory);

        public abstract ComparablePath GetProtocollPath();

        /// <summary>Moves the log file into the directory and goes on writing there; where it cannot be created, the log stays.</summary>
        public async Task ChangeLoggerTargetDirectory(IFileSystemManager fileSystemManager, IComparablePath targetDirectory)
        {
            if (!await fileSystemManager.DirectoryCreateAsync(targetDirectory))
                return;

            var oldFile = GetLoggerFileName();
            Logger = CreateLogger(targetDirectory);
            if (File.Exists(oldFile))
            {
                File.AppendAllText(GetLoggerFileName(), File.ReadAllText(oldFile));
                File.Delete(oldFile);
            }
        }

        public void SetAddProtocoll(Action<Func<string>> add)
        {
            addProtocoll = add;
        }

        public IEnumerable<Func<string>> GetUserProtocoll()
        {
            return userProtocoll;
        }

        public void LogProtocoll(Func<string> text, bool success)
        {
            userProtocoll.Add(text);
            addProtocoll?.Invoke(text);
            Logger.Log(success ? LogLevel.Information : LogLevel.Error, text());
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            Logger.Log(logLevel, eventId, state, exception, formatter);
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return Logger.IsEnabled(logLevel);
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            return Logger.BeginScope(state);
        }
    }
}
