/*
 * Start page model that asks the runtime configuration to load existing installations and logs
 * what was found.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    public class StartPageViewModel : BaseViewModel
    {
        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }
        private ILogger Logger { get; }

        public StartPageViewModel(ILogger logger, ISetupRuntimeConfiguration configuration)
        {
            RuntimeConfiguration = configuration;
            Logger = logger;
        }

        /// <summary>
        /// Returns false without logging when loading fails; on success it logs the count at
        /// information level and each installation at debug level, then returns true.
        /// </summary>
        public async Task<bool> LoadInstallations()
        {
            bool loaded = await RuntimeConfiguration.LoadInstallations();
            if (loaded)
            {
                IEnumerable<IxveNor.Setup.Models.Setup.InstallationInformation> installationInformations = RuntimeConfiguration.GetInstallations();
                Logger.LogInformation("{count} Installationen ermittelt", installationInformations.Count());
                foreach (IxveNor.Setup.Models.Setup.InstallationInformation information in installationInformations)
                {
                    Logger.LogDebug(information.ToString());
                }

                return true;
            }

            return false;
        }
    }
}
