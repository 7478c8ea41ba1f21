namespace IxveNor.Setup.Uninstaller.Wpf.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Microsoft.Extensions.Logging;
    using IxveNor.Setup.Controls.Command;
    using IxveNor.Setup.Controls.Interfaces;
    using IxveNor.Setup.Controls.MessageBox;
    using IxveNor.Setup.Controls.ViewModels;
    using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
    using IxveNor.Setup.Manager.Interfaces.Runtime;
    using IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller;
    using IxveNor.Setup.Manager.IO;
    using IxveNor.Setup.Translation;
    using IxveNor.Uninstaller.Wpf.Manager;
    using Uninstaller.Wpf.Models;

    /// <summary>
    /// To model the view model for the <see cref="UninstallSuccessView"/> view.
    /// </summary>
    public class UninstallSuccessViewModel : BaseViewModel
    {
        /// <summary>
        /// Source of both the short user protocol and the full protocol file path.
        /// </summary>
        private IUserProtocollLogger UserProtocollLogger { get; }

        private IMessageBoxManager MessageBoxManager { get; }

        private IUninstallRuntimeConfiguration RuntimeConfiguration { get; }

        private IExternProgramsManager ExternProgramsManager { get; }

        private IRuntimeInformations RuntimeInformations { get; }

        private ILogger Logger { get; }

        private IAppManager AppManager { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UninstallSuccessViewModel"/> class.
        /// </summary>
        /// <param name="logger">To log some stuff.</param>
        /// <param name="runtimeConfiguration">Stores global data.</param>
        /// <param name="userProtocollLogger">Logs to a xml file.</param>
        /// <param name="messageBoxManager">Makes all the messagebox stuff.</param>
        /// <param name="externProgramsManager">Manages GUI-, and CLI-processes.</param>
        /// <param name="runtimeInformations">Store some base information's.</param>
        /// <param name="appManager">Provider the app application shutdown.</param>
        public UninstallSuccessViewModel(ILogger logger, IUninstallRuntimeConfiguration runtimeConfiguration, IUserProtocollLogger userProtocollLogger, IMessageBoxManager messageBoxManager, IExternProgramsManager externProgramsManager, IRuntimeInformations runtimeInformations, IAppManager appManager)
        {
            UserProtocollLogger = userProtocollLogger;
            MessageBoxManager = messageBoxManager;
            RuntimeConfiguration = runtimeConfiguration;
            ExternProgramsManager = externProgramsManager;
            RuntimeInformations = runtimeInformations;
            Logger = logger;
            AppManager = appManager;

            // The Done button only asks the app manager to shut down; it does not save or close
            // anything itself.
            DoneCommand = new RelayCommand(o => AppManager.Shutdown());
            // These debug lines read each property once at construction, so the configuration
            // lookups run here before the view binds them.
            Logger.LogDebug("{name}: {message}", nameof(ShowUrlRewriteMessage), ShowUrlRewriteMessage);
            Logger.LogDebug("{name}: {message}", nameof(ShowSqlMessage), ShowSqlMessage);
            // Like ShowSqlMessage, LogFilePath is null when the installation information is absent.
            Logger.LogDebug("{name}: {message}", nameof(LogFilePath), LogFilePath);
        }

        /// <summary>
        /// Gets the command to shut down the app.
        /// </summary>
        public ICommand DoneCommand { get; }

        /// <summary>
        /// Gets a value indicating whether the url rewrite message should be shown.
        /// </summary>
        public bool ShowUrlRewriteMessage => RuntimeConfiguration.GetAllPackagesToUninstall().Any(x => x.Art == "Mobil");

        /// <summary>
        /// Gets the text about the uninstalled software.
        /// </summary>
        public string UninstalledProgramsText
        {
            get
            {
                // Only packages with a display name for the current localization key are listed;
                // packages without one, or with an empty name, are dropped rather than shown under
                // another language.
                var programs = RuntimeConfiguration.GetAllPackagesToUninstall()
                    .Select(package => package.Configuration.DisplayNames
                        .FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value)
                    .Where(name => !string.IsNullOrEmpty(name))
                    .ToList();

                // With no matching name the {0} argument is null, so the singular sentence is
                // formatted with a null value; with two or more, names are joined with ", " (e.g.
                // "A, B").
                return programs.Count <= 1
                    ? Uebersetzung.FormatTT("Es wurde {0} deinstalliert.", programs.FirstOrDefault())
                    : Uebersetzung.FormatTT("Es wurden {0} deinstalliert.", string.Join(", ", programs));
            }
        }

        /// <summary>
        /// Gets a value indicating whether the sql susext message should be shown.
        /// </summary>
        public bool ShowSqlMessage => !string.IsNullOrEmpty(RuntimeConfiguration.GetInstallationInformation()?.SqlInstanceName);

        /// <summary>
        /// Directory with setup-log files.
        /// </summary>
        public string LogFilePath => RuntimeConfiguration.GetInstallationInformation()?.Installationspath.Combine(@"Setup", @"Protokoll").NormalizedPath;

        /// <summary>
        /// Opens the user protocoll.
        /// </summary>
        public void OpenProtocoll()
        {
            // Logs in German like the rest of the setup's debug messages.
            Logger.LogDebug("Öffne Protokoll");

            // Each protocol entry is a delegate and is only invoked here, so the text is built
            // when the dialog opens, not when the entry was logged.
            this.MessageBoxManager.ShowMultiLineMessage(
                this.UserProtocollLogger.GetUserProtocoll().Select(x => x.Invoke()),
                Uebersetzung.TT("Deinstallationsprotokoll"),
                new List<MessageBoxAdditionalButton>
                {
                    new MessageBoxAdditionalButton
                    {
                        // Button text goes through the translation lookup like the dialog title.
                        Text = Uebersetzung.TT("Vollständiges Protokoll anzeigen"),
                        Command = new RelayCommand(o =>
                        {
                            // The extra button opens the whole protocol file, while the dialog
                            // shows only the user-facing entries.
                            this.ExternProgramsManager.OpenFile(this.UserProtocollLogger.GetProtocollPath());
                        }),
                    },
                });
        }
    }
}
