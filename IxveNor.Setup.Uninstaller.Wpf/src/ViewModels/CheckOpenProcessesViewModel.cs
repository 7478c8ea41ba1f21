/*
 * Drives the uninstaller step that waits for the processes reported by OpenProcessesManager to
 * close before uninstalling. The constructor skips the step by navigating to
 * UninstallProcessViewModel when the setup configuration turns the check off, and it wires the
 * back and next commands to AppManager navigation. SearchOpenProcesses polls the manager once per
 * second and rebuilds the bound OpenProcesses collection, with icons taken from the runtime
 * configuration. It also flips Searching and Waiting so the view can switch from searching to
 * waiting.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Extensions.Logging;

using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Extensions;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models.Setup;

using IxveNor.Uninstaller.Wpf.Manager;

namespace IxveNor.Setup.Uninstaller.Wpf.ViewModels
{
    public class CheckOpenProcessesViewModel : BaseViewModel
    {
        private IRuntimeConfiguration RuntimeConfiguration { get; }
        private ILogger Logger { get; }
        private IOpenProcessesManager OpenProcessesManager { get; }
        private IAppManager AppManager { get; }

        public CheckOpenProcessesViewModel(IAppManager appManager, ILogger logger, IRuntimeConfiguration configuration, IOpenProcessesManager openProcessesManager)
        {
            AppManager = appManager;
            RuntimeConfiguration = configuration;
            Logger = logger;
            OpenProcessesManager = openProcessesManager;

            // The rest of the constructor still runs after this early navigation, so both commands
            // are created either way.
            if (!RuntimeConfiguration.GetSetupConfiguration().CheckOpenProcesses)
            {
                AppManager.NavigateTo<UninstallProcessViewModel>();
            }

            BackToOptions = new RelayCommand(o => { AppManager.NavigateTo<UninstallProgramViewModel>(); });
            GoToNextStep = new RelayCommand(o => { AppManager.NavigateTo<UninstallProcessViewModel>(); });

        }

        /// <summary>
        /// Every path returns true, so the result signals completion, not whether processes were
        /// found. If the first poll finds nothing, it returns at once and leaves Searching and
        /// Waiting untouched. Otherwise it keeps polling until a poll comes back empty.
        /// </summary>
        public async Task<bool> SearchOpenProcesses()
        {
            bool firstTry = true;
            var icons = RuntimeConfiguration.GetIcons();

            while (true)
            {
                var openProcesses = await OpenProcessesManager.GetOpenProcesses();
                // The collection is cleared on every poll so it holds only the latest result, and
                // a process that has closed disappears on the next pass.
                OpenProcesses.Clear();

                if (openProcesses.Any())
                {
                    foreach (OpenProcess openProcess in openProcesses)
                    {
                        OpenProcesses.Add(new OpenProcessViewModel
                        {
                            Name = openProcess.Name,
                            IconName = openProcess.IconName,
                            Icon = icons.GetBitmapWithPath(openProcess.IconPath)
                        });
                    }
                }

                if (!OpenProcesses.Any() && firstTry)
                {
                    return true;
                }

                // Only the first non-empty poll is logged, so the waiting loop does not repeat the
                // list every second.
                if (firstTry)
                {
                    Logger.LogDebug("Folgende offene Prozesse wurden gefunden");
                    foreach (OpenProcessViewModel openProcess in OpenProcesses)
                    {
                        Logger.LogDebug("  - {name}",openProcess.Name);
                    }
                }

                firstTry = false;

                Searching = false;
                Waiting = true;
                // Searching and Waiting are plain auto-properties, so their change notifications
                // are raised by hand here, together with the one for the collection.
                OnPropertyChanged(nameof(OpenProcesses));
                OnPropertyChanged(nameof(Searching));
                OnPropertyChanged(nameof(Waiting));
                if(!OpenProcesses.Any())
                {
                    break;
                }

                // This is the polling interval: one second between checks while any process is
                // still open.
                await Task.Delay(1000);
            }

            return true;
        }

        public bool Searching { get; set; } = true;

        public ObservableCollection<OpenProcessViewModel> OpenProcesses { get; } = new ObservableCollection<OpenProcessViewModel>();

        public bool Waiting { get; set; } = false;

        public ICommand BackToOptions { get; }

        public ICommand GoToNextStep { get; }
    }
}
