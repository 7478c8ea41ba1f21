/*
 * Builds the list of programs the user may uninstall, tracks their selection, and hands the
 * selected ids to the runtime configuration before moving on to the open-process check.
 * LoadPrograms filters the installer setup's packages by their visibility condition, falls back to
 * other package sets when none match, and keeps only installed programs and their installed
 * features. The result is sorted by Position, and the final entry is flagged as last.
 * CanExecuteUninstall is re-announced after loading, after select or deselect all, and whenever an
 * item reports a checkbox change through SelectedProgramCheckedChangedCommand. LoadPrograms
 * appends to Programs without clearing it, so it is meant to run once per instance.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Controls.Extensions;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;
using IxveNor.Setup.Translation;
using IxveNor.Uninstaller.Wpf.Manager;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using IxveNor.Setup.Manager.Interfaces.Manager;

namespace IxveNor.Setup.Uninstaller.Wpf.ViewModels
{
    public class UninstallProgramViewModel : BaseViewModel
    {
        public ObservableCollection<IProgramSelection> Programs { get; } = new();
        private IUninstallRuntimeConfiguration RuntimeConfiguration { get; }
        private IRuntimeInformations RuntimeInformations { get; }
        private IRuntimeVariablesManager RuntimeVariablesManager { get; }
        private ILogger Logger { get; }
        private IAppManager AppManager { get; }

        public UninstallProgramViewModel(
            IAppManager appManager,
            ILogger logger,
            IRuntimeInformations runtimeInformations,
            IUninstallRuntimeConfiguration uninstallRuntimeConfiguration,
            IRuntimeVariablesManager runtimeVariablesManager)
        {
            Logger = logger;
            AppManager = appManager;
            // Its can-execute check is always true, so whether uninstalling makes sense is
            // expressed only through CanExecuteUninstall.
            UninstallCommand = new RelayCommand(UninstallExecute, parameter => true);
            SelectAllCommand = new RelayCommand(SelectAllExecute);
            DeselectAllCommand = new RelayCommand(DeselectAllExecute);
            GoBackToInstallationsCommand = new RelayCommand(GoBackToInstallationsExecute);

            RuntimeConfiguration = uninstallRuntimeConfiguration;
            RuntimeInformations = runtimeInformations;
            // Passed into every ProgramSelectionViewModel so that toggling an item re-announces
            // CanExecuteUninstall.
            SelectedProgramCheckedChangedCommand = new RelayCommand(ProgramSelectionChangedExecute);
            RuntimeVariablesManager = runtimeVariablesManager;
        }

        public ICommand UninstallCommand { get; }

        public ICommand SelectAllCommand { get; }

        public ICommand DeselectAllCommand { get; }

        public ICommand GoBackToInstallationsCommand { get; }

        public ICommand SelectedProgramCheckedChangedCommand { get; }

        public async Task<bool> LoadPrograms()
        {
            Logger.LogInformation("Lade deinstallierbare Programme");

            var validSelectedPrograms = new List<IProgramSelection>();

            var installation = RuntimeConfiguration.GetInstallationInformation();
            var installerSetup = RuntimeConfiguration.GetInstallerSetup(installation.InstanceNumber);
            var icons = RuntimeConfiguration.GetIcons();
            var setupVariables = RuntimeConfiguration.GetSetupVariables();

            // A package counts as visible when its condition holds against the global setup
            // variables plus its own variables, with null treated as an empty list. The query is
            // deferred, so ConditionMet runs again on each Any and on the foreach.
            var visiblePrograms = installerSetup.Packages.Where(x =>
                RuntimeVariablesManager.ConditionMet(
                    x.GetVisibleInProductsList(),
                    setupVariables.Concat(x.Variables ?? new List<Variable>()),
                    false)
            );
            // First fallback: an independent module setup shows every package when none passed the
            // visibility filter.
            if (visiblePrograms.Any() == false)
            {
                if (installation.IsIndependentModuleSetup == true)
                {
                    visiblePrograms = installerSetup.Packages;
                }
            }

            // Second fallback, tried only if the list is still empty: a single-instance setup
            // shows the packages whose IndependentProduct name equals the instance number.
            // Packages without an IndependentProduct drop out here.
            if (visiblePrograms.Any() == false && installation.IsSingleInstanceSetup)
            {
                visiblePrograms = installerSetup.Packages.Where(x => x.Configuration.IndependentProduct?.Name == installation.InstanceNumber);
            }

            foreach (var program in visiblePrograms)
            {
                var icon = icons.GetBitmapWithPath(program.Configuration.Icon);
                // A package with no record in the installation gets a placeholder with IsInstalled
                // false, so it is logged below but never listed.
                var productInfo = installation.Packages.FirstOrDefault(x => x.Id == program.Type) ?? new PackageInfo
                {
                    Id = program.Type,
                    IsInstalled = false,
                    IsVisible = true
                };

                var productSelectionViewModel =
                    new ProgramSelectionViewModel(program, productInfo, icon, SelectedProgramCheckedChangedCommand, RuntimeInformations);

                if (productInfo.IsInstalled)
                {
                    Logger.LogInformation("Füge deinstallierbares Programm hinzu: {type}", program.Type);
                    validSelectedPrograms.Add(productSelectionViewModel);
                }
                else
                {
                    Logger.LogInformation("Programm wird nicht angezeigt da nicht installiert: {type}", program.Type);
                }

                //Programme dazufügen die als Features mit angegeben wurden
                foreach (string featureName in program.Configuration.Features)
                {
                    var feature = installerSetup.Packages.FirstOrDefault(x => x.Type == featureName);
                    if (feature != null)
                    {
                        var featureProductInfo = installation.Packages.FirstOrDefault(x => x.Id == featureName) ?? new PackageInfo
                        {
                            Id = featureName,
                            IsInstalled = false,
                            IsVisible = true,
                            VersionString = installation.Version.ToString()
                        };

                        var featureIcon = icons.GetBitmapWithPath(feature.Configuration.Icon);

                        var featureProductSelectionViewModel =
                            new ProgramSelectionViewModel(feature, featureProductInfo, featureIcon, SelectedProgramCheckedChangedCommand, RuntimeInformations);

                        if (productInfo.IsInstalled)
                        {
                            featureProductSelectionViewModel.SetFeaturePosition(productSelectionViewModel.Position);
                        }

                        if (featureProductInfo.IsInstalled)
                        {
                            Logger.LogInformation("Füge deinstallierbares Feature Programm hinzu: {type}", feature.Type);
                            validSelectedPrograms.Add(featureProductSelectionViewModel);
                        }
                        else
                        {
                            Logger.LogInformation("Feature Programm wird nicht angezeigt da nicht installiert: {type}", feature.Type);
                        }
                    }
                }
            }

            // OrderBy is deferred, so Last() re-sorts on every pass. Only the final element gets
            // IsLastProduct: positions 3, 1, 2 are added as 1, 2, 3 and only 3 is marked.
            var sortedList = validSelectedPrograms.OrderBy(x => x.Position);
            foreach (var selectedProgram in sortedList)
            {
                selectedProgram.IsLastProduct = sortedList.Last() == selectedProgram;
                Programs.Add(selectedProgram);
            }

            OnPropertyChanged(nameof(CanExecuteUninstall));

            // Yield only makes the method complete asynchronously; the result is always true.
            await Task.Yield();
            return true;
        }

        public bool CanExecuteUninstall
        {
            get
            {
                // Only programs whose planned action can be changed count. Selected but locked
                // entries, or an empty list, give false.
                if (Programs.Where(x => x.PlannedActionCanBeChanged).Any(x => x.IsSelected) == false)
                {
                    return false;
                }

                return true;
            }
        }

        private void ProgramSelectionChangedExecute(object parameter)
        {
            OnPropertyChanged(nameof(CanExecuteUninstall));
        }

        public string UninstallPath
        {
            get
            {
                var installation = RuntimeConfiguration.GetInstallationInformation();

                // If IsServerInstallation is false, this is a workplace installation. Otherwise,
                // IsWorkplaceInstallation being anything but true means server only, and true
                // means the combined type.
                var typeString = installation.IsServerInstallation == false ? Uebersetzung.TT("Arbeitsplatzinstallation") :
                    installation.IsWorkplaceInstallation != true ? Uebersetzung.TT("Serverinstallation") :
                    Uebersetzung.TT("Server + Arbeitsplatzinstallation");

                // Installation path on the first line, installation type on the second.
                return string.Join(System.Environment.NewLine, installation.Installationspath, typeString);
            }
        }

        private void UninstallExecute(object parameter)
        {
            // Every selected program is passed on, including those whose planned action cannot be
            // changed.
            RuntimeConfiguration.SetSelectedProgramIds(Programs.Where(x => x.IsSelected).Select(x => x.Id));

            AppManager.NavigateTo<CheckOpenProcessesViewModel>();
        }

        private void DeselectAllExecute(object parameter)
        {
            // Locked entries keep their selection state, which matches the filter
            // CanExecuteUninstall uses.
            foreach (var program in Programs.Where(x => x.PlannedActionCanBeChanged))
            {
                program.IsSelected = false;
            }

            OnPropertyChanged(nameof(CanExecuteUninstall));
        }

        private void SelectAllExecute(object parameter)
        {
            foreach (var program in Programs.Where(x => x.PlannedActionCanBeChanged))
            {
                program.IsSelected = true;
            }

            OnPropertyChanged(nameof(CanExecuteUninstall));
        }

        private void GoBackToInstallationsExecute(object parameter)
        {
            AppManager.NavigateTo<UninstallInstanceViewModel>();
        }

        /// <summary>
        /// Forwards the language change to each listed program so their own texts refresh too.
        /// </summary>
        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            foreach (var program in Programs)
            {
                program.OnLanguageChanged();
            }
        }
    }
}
