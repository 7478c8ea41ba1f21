/*
 * Backs the page shown when an installation stops early. The subtitle depends on whether the
 * runtime configuration reports a cancellation by the user, and a command shuts the application
 * down. OpenProtocoll turns each entry returned by the user protocol logger into a text line and
 * shows the lines in a multi-line message box. That box has an extra button that opens the full
 * protocol file through the external programs manager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.MessageBox;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Translation;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    public class InstallationCanceledViewModel : BaseViewModel
    {
        public InstallationCanceledViewModel(
            IAppManager appManager,
            ILogger logger,
            ISetupRuntimeConfiguration configuration,
            IUserProtocollLogger userProtocollLogger,
            IMessageBoxManager messageBoxManager,
        IExternProgramsManager externProgramsManager)
        {
            this.RuntimeConfiguration = configuration;
            this.Logger = logger;
            this.UserProtocollLogger = userProtocollLogger;
            this.MessageBoxManager = messageBoxManager;
            this.ExternProgramsManager = externProgramsManager;
            // The app manager is captured only by this lambda and is not stored, and the command
            // parameter is ignored.
            this.CloseSetup = new RelayCommand(o => appManager.Shutdown());
        }

        ISetupRuntimeConfiguration RuntimeConfiguration { get; }
        ILogger Logger { get; }
        IUserProtocollLogger UserProtocollLogger { get; }
        IMessageBoxManager MessageBoxManager { get; }
        IExternProgramsManager ExternProgramsManager { get; }

        /// <summary>
        /// Re-evaluated on every read, so it follows the current configuration; any stop not
        /// reported as a user cancellation gets the error wording.
        /// </summary>
        public string AbbruchSubTitle => this.RuntimeConfiguration.InstallationWasCanceledByUser()
                                    ? Uebersetzung.TT("Die Installation wurde manuell abgebrochen")
                                    : Uebersetzung.TT("Die Installation wurde wegen eines Fehlers abgebrochen");

        public ICommand CloseSetup { get; }


        public void OpenProtocoll()
        {
            this.Logger.LogDebug("Öffne Protokollansicht");
            // The protocol entries are delegates, and Select is deferred, so each entry is invoked
            // only when the message box enumerates the sequence.
            this
                .MessageBoxManager
                .ShowMultiLineMessage(
                    this.UserProtocollLogger.GetUserProtocoll().Select(x => x.Invoke()),
                    Uebersetzung.TT("Installationsprotokoll"),
                    new List<MessageBoxAdditionalButton>
                    {
                        new MessageBoxAdditionalButton
                        {
                            // The protocol path is looked up when the button is clicked, not when
                            // the message box opens.
                            Text = Uebersetzung.TT("Vollständiges Protokoll anzeigen"),
                            Command = new RelayCommand(o => this.ExternProgramsManager.OpenFile(this.UserProtocollLogger.GetProtocollPath()))
                        }
                    });
        }
    }
}
