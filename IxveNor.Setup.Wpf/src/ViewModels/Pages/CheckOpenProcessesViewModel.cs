/*
 * Page that makes the user close running processes before installing, unless the setup
 * configuration turns the check off. In that case the constructor moves straight on to the
 * installation page. SearchOpenProcesses polls the process list once a second into OpenProcesses.
 * It returns true only when the first scan finds nothing, and ends with false when the user
 * cancels or the processes later disappear. BackToOptions sets a cancel flag that the polling loop
 * reads; GoToNextStep navigates to the installation process.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Extensions;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Wpf.Manager;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    public class CheckOpenProcessesViewModel : BaseViewModel
    {
        public CheckOpenProcessesViewModel(IAppManager appManager, ILogger logger, ISetupRuntimeConfiguration configuration, IOpenProcessesManager openProcessesManager)
        {
            RuntimeConfiguration = configuration;
            Logger = logger;
            OpenProcessesManager = openProcessesManager;

            if (!RuntimeConfiguration.GetSetupConfiguration().CheckOpenProcesses)
            { appManager.NavigateTo<InstallationProcessViewModel>(); }

            BackToOptions = new RelayCommand(o =>
            {
                // The flag is read at the top of each polling round, so the loop in
                // SearchOpenProcesses stops at the latest after its current one-second delay.
                WasCanceled = true;
                appManager.NavigateTo<ProgramSelectorViewModel>();
            });

            GoToNextStep = new RelayCommand(o =>
            {
                appManager.NavigateTo<InstallationProcessViewModel>();
            });
        }

        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }
        private ILogger Logger { get; }
        private IOpenProcessesManager OpenProcessesManager { get; }

        private bool WasCanceled { get; set; }

        /// <summary>
        /// Icons are loaded once and reused in every polling round. The list is rebuilt from
        /// scratch each time, so closed processes drop out.
        /// </summary>
        public async Task<bool> SearchOpenProcesses()
        {
            var firstTry = true;

            var icons = RuntimeConfiguration.GetIcons();
            while (!WasCanceled)
            {
                // Suche nach offenen Prozessen
                var openProcesses = await OpenProcessesManager.GetOpenProcesses();
                OpenProcesses.Clear();
                if (openProcesses.Any())
                {
                    foreach (var x in openProcesses)
                    {
                        OpenProcesses.Add(new OpenProcessViewModel()
                        {
                            Name = x.Name,
                            IconName = x.IconName,
                            Icon = icons.GetBitmapWithPath(x.IconPath),
                            Description = x.Description,
                        });
                    }
                }

                // Wenn kein Prozess gefunden wurde, wird direkt die Installation durchgeführt
                // sonst muss der Nutzer bestätigen das er das machen will.
                if (!OpenProcesses.Any()
                    && firstTry)
                {
                    // Keine Prozesse gefunden
                    return true;
                }

                if (firstTry)
                {
                    // Zur Sicherheit sollten alle gefundenen Prozesse geloggt werden, bei der ersten
                    // Erkennung.
                    Logger.LogDebug("Folgende offene Prozesse wurden gefunden");
                    foreach (var item in OpenProcesses)
                    { Logger.LogDebug("  - {name}", item.Name); }
                }

                firstTry = false;
                Searching = false;
                Waiting = true;

                // Searching and Waiting are plain auto-properties that raise no change events, so
                // the view learns of the switch from searching to waiting only through these
                // calls.
                base.OnPropertyChanged("OpenProcesses");
                base.OnPropertyChanged("Searching");
                base.OnPropertyChanged("Waiting");
                if (!OpenProcesses.Any())
                {
                    break;
                }

                await Task.Delay(1000);
            }

            return false;
        }

        /// <summary>
        /// Starts true so the page shows searching until the first scan has finished.
        /// </summary>
        public bool Searching { get; set; } = true;
        public ObservableCollection<OpenProcessViewModel> OpenProcesses { get; } = new ObservableCollection<OpenProcessViewModel>();
        public bool Waiting { get; set; }

        public ICommand BackToOptions { get; }
        public ICommand GoToNextStep { get; }
    }
}
