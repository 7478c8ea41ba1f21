/*
 * Backs the setup wizard page where the user picks which programs to install, update or repair.
 * LoadPackages fills Programs from the setup configuration: visible external products, dummy
 * products for new installs, and packages with their features, sorted by Position.
 * PreSelectPackages then sets each entry's initial IsSelected from stored preselections or from
 * the installed state, so it has to run after LoadPackages. The commands write the selected ids
 * into the runtime configuration and navigate to the next page. Item changes do not refresh
 * CanGoToInstallation, so every path that changes a selection raises that notification itself.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Enums;
using IxveNor.Setup.Models.Extensions;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;
using IxveNor.Setup.Translation;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Setup.Wpf.ViewModels.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using IxveNor.Setup.Controls.Extensions;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    public class ProgramSelectorViewModel : BaseViewModel
    {

        #region IoC

        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }

        private ILogger Logger { get; }

        private IRuntimeInformations RuntimeInformations { get; }

        private IRuntimeVariablesManager RuntimeVariablesManager { get; }

        private IMessageBoxManager MessageBoxManager { get; }

        private IInstallationManager InstallationManager { get; }

        #endregion

        #region Attributes

        /// <summary>
        /// LoadPackages appends to it in Position order; the commands and CanGoToInstallation read
        /// IsSelected from it.
        /// </summary>
        public ObservableCollection<IProgramSelection> Programs { get; } = new ObservableCollection<IProgramSelection>();

        #endregion

        #region Construktor

        /// <summary>
        /// appManager is not stored; only the command closures below capture and use it.
        /// </summary>
        public ProgramSelectorViewModel(IAppManager appManager, ILogger logger, ISetupRuntimeConfiguration configuration, IRuntimeInformations runtimeInformations, IRuntimeVariablesManager runtimeVariablesManager, IMessageBoxManager messageBoxManager, IInstallationManager installationManager)
        {
            RuntimeInformations = runtimeInformations;
            RuntimeConfiguration = configuration;
            RuntimeVariablesManager = runtimeVariablesManager;
            Logger = logger;
            MessageBoxManager = messageBoxManager;
            InstallationManager = installationManager;
            // Only entries whose planned action can be changed are touched, so fixed entries keep
            // their state; the notification is raised by hand because setting IsSelected on an
            // item does not refresh CanGoToInstallation here.
            DeSelectAll = new RelayCommand((o) =>
            {
                foreach (var p in Programs.Where(x => x.PlannedActionCanBeChanged))
                {
                    p.IsSelected = false;
                }

                OnPropertyChanged(nameof(CanGoToInstallation));
            });
            SelectAll = new RelayCommand((o) =>
            {
                foreach (var p in Programs.Where(x => x.PlannedActionCanBeChanged))
                {
                    p.IsSelected = true;
                }

                OnPropertyChanged(nameof(CanGoToInstallation));
            });

            // Picks one of three targets. If an installation exists but its workplace flag is
            // unknown, it goes to the update-type page. If an installation exists, or workplace
            // installs are impossible, it clears the update installation and goes to the
            // installation list. Otherwise (new install with workplace possible) it clears the
            // installation and goes to the setup-type page.
            GoBackToInstallations = new RelayCommand(o =>
            {
                var hasInstallation = RuntimeConfiguration.GetInstallationInformation() != null;
                if (hasInstallation && !RuntimeConfiguration.GetInstallationInformation().IsWorkplaceInstallation.HasValue)
                {
                    appManager.NavigateTo<SetupTypeUpdateViewModel>();
                    return;
                }
                if (hasInstallation || !RuntimeConfiguration.GetSetupConfiguration().WorkplaceInstallationIsPossible)
                {
                    RuntimeConfiguration.SetUpdateInstallation(null, true);
                    appManager.NavigateTo<InstallationSelectorViewModel>();
                    return;
                }

                RuntimeConfiguration.SetUpdateInstallation(null, true);
                appManager.NavigateTo<SetupTypeViewModel>();
            });

            // Stores the ids of the selected entries, then registers this page as the previous
            // view before moving to the check page, so that page can return here.
            GoToInstallation = new RelayCommand(o =>
            {
                RuntimeConfiguration.SetSelectedProgramIds(Programs.Where(x => x.IsSelected).Select(x => x.Id));
                appManager.SetPreviousView(this);
                appManager.NavigateTo<ExecuteCheckViewModel>();
            });

            // Stores the same selected ids as GoToInstallation but does not set the previous view.
            GoToInstallationOptions = new RelayCommand(o =>
            {
                RuntimeConfiguration.SetSelectedProgramIds(Programs.Where(x => x.IsSelected).Select(x => x.Id));
                appManager.NavigateTo<InstallationOptionsViewModel>();
            });

            // Passed to every ProgramSelectionViewModel built in LoadPackages, so a checkbox
            // change there re-evaluates CanGoToInstallation.
            SelectedProgramCheckedChangedCommand = new RelayCommand(ProgramSelectionChangedExecute);
        }

        #endregion

        #region PropertyChanged

        #region MetaInfos

        /// <summary>
        /// Without an installation the title depends on whether other installations exist. With
        /// one, the downgrade flag wins first, then equal versions mean repair, and anything else
        /// means update; e.g. installed and setup version both equal gives the repair title.
        /// </summary>
        public string Titel
        {
            get
            {
                var installation = RuntimeConfiguration.GetInstallationInformation();
                if (installation == null)
                {
                    return RuntimeConfiguration.GetInstallations().Any()
                        ? Uebersetzung.TT("Hinzufügen einer neuen Installation")
                        : Uebersetzung.TT("Willkommen zum IxveNor Setup-Assistenten");
                }

                var version = installation.Version;
                var versionString = version.ToShortString();
                if (installation.WouldBeDowngrade)
                {
                    return Uebersetzung.FormatTT("Downgrade bestehender Installation (Version {0})", versionString);
                }

                if (version == RuntimeConfiguration.GetSetupConfiguration().Version)
                {
                    return Uebersetzung.FormatTT("Reparatur bestehender Installation (Version {0})", versionString);
                }
                return Uebersetzung.FormatTT("Aktualisierung bestehender Installation (Version {0})", versionString);
            }
        }





        /// <summary>
        /// Without an installation only a prompt is shown; otherwise two lines are joined with a
        /// newline: the path line and the installation type line.
        /// </summary>
        public string SubTitle
        {
            get
            {
                var installation = RuntimeConfiguration.GetInstallationInformation();
                if (installation == null)
                {
                    return Uebersetzung.TT("Bitte wählen Sie die Produkte zur Installation aus.");
                }
                // The literal placeholder goes through the translated format first and is replaced
                // afterwards, so an empty path leaves the placeholder visible.
                var path = Uebersetzung.FormatTT("Installationspfad: {0}", "???");

                if (!installation.Installationspath.IsEmptyOrWhitespace())
                {
                    path = path.Replace("???", installation.Installationspath.NormalizedPath);
                }

                var type = string.Empty;
                // A non-server install is shown as workplace; a server install shows server plus
                // workplace only when IsWorkplaceInstallation is set and true.
                if (!installation.IsServerInstallation)
                {
                    type = Uebersetzung.TT("Arbeitsplatzinstallation");
                }
                else
                {
                    type = installation.IsWorkplaceInstallation.HasValue && installation.IsWorkplaceInstallation.Value ? Uebersetzung.TT("Server + Arbeitsplatzinstallation") : Uebersetzung.TT("Serverinstallation");
                }

                return string.Join(Environment.NewLine, path, type);
            }
        }

        public ICommand DeSelectAll { get; }

        public ICommand SelectAll { get; }

        /// <summary>
        /// True only for a server installation that has a standard XML whose version is below the
        /// setup's minimum. Example: minimum "12" and installed version 10 gives true.
        /// MinimumStandardXmlVersion must be an integer string when not empty, because int.Parse
        /// throws otherwise.
        /// </summary>
        public bool ShowMinVersionText
        {
            get
            {
                var installation = RuntimeConfiguration.GetInstallationInformation();
                if (installation == null || !installation.IsServerInstallation)
                {
                    return false;
                }

                var setup = RuntimeConfiguration.GetSetupConfiguration();

                if (installation.HasStandardXml && !string.IsNullOrEmpty(setup.MinimumStandardXmlVersion) && int.Parse(setup.MinimumStandardXmlVersion) > installation.GetStandardXmlVersion())
                {
                    return true;
                }

                return false;
            }
        }

        public string MinVersionText
        {
            // Both placeholders use the same {0}, filled with MinimumVersionAsText.
            get => Uebersetzung.FormatTT("Das Update ist erst ab Version {0} möglich. Bitte installieren Sie mindestens die Version {0} und reorganisieren Sie die Mandanten, bevor Sie das Update auf diese Version erneut starten.", RuntimeConfiguration.GetSetupConfiguration().MinimumVersionAsText);
        }

        public ICommand GoBackToInstallations { get; }

        public bool CanGoBackToInstallations
        {
            // Going back only makes sense when the configuration knows at least one installation.
            get { return RuntimeConfiguration.GetInstallations().Any(); }
        }

        public ICommand GoToInstallation { get; }

        /// <summary>
        /// Requires at least one selected entry. A new install may then proceed; an installed
        /// version newer than the setup blocks it; otherwise it is blocked only while the
        /// minimum-version warning is shown.
        /// </summary>
        public bool CanGoToInstallation
        {
            get
            {
                var installation = RuntimeConfiguration.GetInstallationInformation();
                if (!Programs.Where(x => x.PlannedActionCanBeChanged || !x.PlannedActionCanBeChanged && x.IsSelected).Any(x => x.IsSelected))
                {
                    return false;
                }

                if (installation == null)
                {
                    return true;
                }

                if (installation.Version > RuntimeConfiguration.GetSetupConfiguration().Version)
                {
                    return false;
                }

                return !this.ShowMinVersionText;
            }
        }

        /// <summary>
        /// Setup newer than the installation gives update, equal gives repair; no installation, or
        /// an installed version newer than the setup, both fall back to the install label.
        /// </summary>
        public string InstallationButtonText
        {
            get
            {
                var installation = RuntimeConfiguration.GetInstallationInformation();
                if (installation == null)
                {
                    return Uebersetzung.TT("Installieren");
                }

                var setup = RuntimeConfiguration.GetSetupConfiguration();
                if (setup.Version > installation.Version)
                {
                    return Uebersetzung.TT("Aktualisieren");
                }
                if (setup.Version == installation.Version)
                {
                    return Uebersetzung.TT("Reparieren");
                }

                return Uebersetzung.TT("Installieren");
            }
        }

        

        public ICommand GoToInstallationOptions { get; }

        #endregion

        #region Programs

        #endregion

        public ICommand SelectedProgramCheckedChangedCommand { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Walks the configured dialog names; the first "UpdateAufNeo" entry decides the result
        /// through AllowNeoInstallation. Without such an entry the requirements count as met.
        /// </summary>
        public async Task<bool> MeetRequirements()
        {
            Logger.LogDebug("Prüfe ob Bedingungen für Programmauswahl erfüllt sind");
            var setup = RuntimeConfiguration.GetSetupConfiguration();

            if (setup.Dialogs.Any())
            {
                foreach (var dialogName in setup.Dialogs)
                {
                    if (dialogName == "UpdateAufNeo")
                    {
                        return await AllowNeoInstallation();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the entries in four groups (external products, dummy products, packages,
        /// features), sorts them once by Position and appends them to Programs, then refreshes
        /// CanGoToInstallation.
        /// </summary>
        public async Task<bool> LoadPackages()
        {
            Logger.LogDebug("Lade installierbare Programme");
            var checkedPrograms = new List<IProgramSelection>();
            var installation = RuntimeConfiguration.GetInstallationInformation();
            var setup = RuntimeConfiguration.GetSetupConfiguration();
            var icons = RuntimeConfiguration.GetIcons();
            var singlePackageInstallations = RuntimeConfiguration.GetSinglePackageInstallations();
            var setupVariables = RuntimeConfiguration.GetSetupVariables();
            // Only true for an existing installation whose Localization differs from the setup
            // language's Kuerzel; a new install never counts as different.
            bool isLanguageDifferent = installation != null && !(installation.Localization == setup.LanguageSettings.Kuerzel);

            foreach (var externProduct in setup.ExternProducts.Where(x => x.VisibleInUi))
            {
                var logo = icons.GetBitmapWithPath(externProduct.Icon);

                // The third argument is true only when the setup has neither dummy products nor
                // packages.
                checkedPrograms.Add(new ExternProgramSelectionViewModel(externProduct, logo, !setup.DummyProducts.Any() && !setup.Packages.Any(), RuntimeInformations));
            }
            // A position that cannot be parsed counts as 0. Dummy products are shown only for new
            // installs and are flagged when their position lies beyond the maximum.
            var maxPacketPosition = setup.Packages.Select(x => int.TryParse(x.Configuration.Position, out var position) ? position : 0).DefaultIfEmpty().Max();
            if (installation == null)
            {
                foreach (var dummyProduct in setup.DummyProducts)
                {
                    int.TryParse(dummyProduct.Position, out var dummyProductPosition);
                    var logo = icons.GetBitmapWithPath(dummyProduct.IconPath);
                    Logger.LogDebug("Lade Dummy Programm zur Anzeige hinzu {name}", dummyProduct.Name);
                    // Example: with a highest package position of 30, a dummy at "40" is flagged,
                    // while one at "abc" parses as 0 and is not.
                    checkedPrograms.Add(new DummyProgramSelectionViewModel(dummyProduct, logo, dummyProductPosition > maxPacketPosition, RuntimeInformations));
                }
            }

            // Visibility is evaluated against the global setup variables plus the package's own
            // variables, with null variables treated as empty. If no package passes, the list
            // falls back to packages that detect their own status.
            var packages = setup.Packages.Where(x => RuntimeVariablesManager.ConditionMet(x.GetVisibleInProductsList(), setupVariables.Concat(x.Variables ?? new List<Variable>()), false));
            if (!packages.Any())
            {
                packages = setup.Packages.Where(x => x.Configuration.HasOwnStatusDetection);
            }

            foreach (var package in packages)
            {
                // Installed state is matched by package Type against the installed package Id;
                // packages missing from the installation get a fresh not-installed, visible entry.
                var availablePackage = installation?.Packages?.FirstOrDefault(x => x.Id == package.Type);
                if (availablePackage == null)
                {

                    availablePackage = new PackageInfo()
                    {
                        Id = package.Type,
                        IsInstalled = false,
                        IsVisible = true
                    };
                }
                // For an existing installation with an unknown workplace flag, a package whose
                // status cannot be changed and that is not yet installed is marked to be added
                // automatically.
                if (installation != null && !installation.IsWorkplaceInstallation.HasValue && (package.Configuration?.InstallationStatusCanNotBeChanged ?? false) && !availablePackage.IsInstalled)
                {
                    availablePackage.AutomaticallyAddToInstallation = true;

                }

                var logo = icons.GetBitmapWithPath(package.Configuration.Icon);
                // The main package receives the setup version, whereas its features below receive
                // the version of their resolved package info.
                var programSelectionViewModel = new ProgramSelectionViewModel(package, availablePackage, logo, setup.Version, isLanguageDifferent, SelectedProgramCheckedChangedCommand, RuntimeInformations, RuntimeConfiguration);

                Logger.LogDebug("Lade Programm zur Anzeige hinzu {name}", programSelectionViewModel.Name);
                checkedPrograms.Add(programSelectionViewModel);

                // Feature names are resolved against all setup packages, not only the visible
                // ones; unknown names are skipped.
                foreach (var featureName in package.Configuration.Features)
                {
                    var feature = setup.Packages.FirstOrDefault(x => x.Type == featureName);
                    if (feature == null)
                    {
                        continue;
                    }

                    var availableFeature = installation?.Packages?.FirstOrDefault(x => x.Id == featureName);
                    // Resolution order for feature state: installed packages first, then
                    // single-package installations only for a new install, and finally a
                    // not-installed entry carrying the setup version.
                    if (availableFeature == null && installation == null)
                    {
                        availableFeature = singlePackageInstallations.FirstOrDefault(x => x.Id == featureName);
                    }
                    if (availableFeature == null)
                    {
                        availableFeature = new PackageInfo()
                        {
                            Id = featureName,
                            IsInstalled = false,
                            IsVisible = true,
                            VersionString = setup.Version.ToString()
                        };
                    }

                    var featureLogo = icons.GetBitmapWithPath(feature.Configuration.Icon);
                    var featureViewModel = new ProgramSelectionViewModel(feature, availableFeature, featureLogo, availableFeature.Version, isLanguageDifferent, SelectedProgramCheckedChangedCommand, RuntimeInformations, RuntimeConfiguration);
                    // Passes the parent package's Position to the feature view model.
                    featureViewModel.SetFeaturePosition(programSelectionViewModel.Position);
                    Logger.LogDebug("Lade Feature Programm zur Anzeige hinzu {name}", featureViewModel.Name);
                    checkedPrograms.Add(featureViewModel);
                }
            }

            // OrderBy is stable, so entries with equal Position keep insertion order: external,
            // dummy, packages, then features after their parent.
            var sorted = checkedPrograms.OrderBy(x => x.Position);

            foreach (var program in sorted)
            {
                // Compares by reference through the interface, so only the final sorted entry gets
                // IsLastProduct set to true.
                program.IsLastProduct = sorted.Last() == program;
                Programs.Add(program);
            }

            // Yielding keeps the method asynchronous before the notification and the result.
            await Task.Yield();
            OnPropertyChanged(nameof(CanGoToInstallation));
            return true;
        }

        /// <summary>
        /// Handles three cases. For a new install, preselections pick entries by package Type or
        /// external product Name, and without preselections everything is selected. For an
        /// installation not newer than the setup, preselections match by Type only, and otherwise
        /// installed entries not planned as a downgrade are kept. For a newer installation nothing
        /// changes and no notification is raised.
        /// </summary>
        public async Task<bool> PreSelectPackages()
        {
            Logger.LogDebug("Setze Auswahlstatus der Programme");
            var installation = RuntimeConfiguration.GetInstallationInformation();
            var setup = RuntimeConfiguration.GetSetupConfiguration();
            var preselectedIds = RuntimeConfiguration.GetSelectedPackageSettings();
            var preselectedExternIds = RuntimeConfiguration.GetSelectedExternProducts();
            // Only stored package settings count as preselections; external product preselections
            // alone leave the select-all behaviour in place.
            var hasPreselections = preselectedIds.Any();

            if (installation == null)
            {
                foreach (var program in Programs)
                {
                    if (hasPreselections)
                    {
                        program.IsSelected = preselectedIds.Any(x => x.Type == program.Id) || preselectedExternIds.Any(x => x.Name == program.Id);
                    }
                    else
                    {
                        program.IsSelected = true;
                    }

                    Logger.LogDebug("Programm: {name} - Selektiert: {isSelected}", program.Name, program.IsSelected);
                }

                OnPropertyChanged(nameof(CanGoToInstallation));
                return true;
            }

            if (installation.Version <= setup.Version)
            {
                foreach (var program in Programs)
                {
                    if (hasPreselections)
                    {
                        program.IsSelected = preselectedIds.Any(x => x.Type == program.Id);
                    }
                    else
                    {
                        program.IsSelected = program.SelectedOption != ProgramSelectionOptions.Downgrade && program.IsAlreadyInstalled;
                    }

                    Logger.LogDebug("Programm: {name} - Selektiert: {isSelected}", program.Name, program.IsSelected);
                }

                OnPropertyChanged(nameof(CanGoToInstallation));
                return true;
            }

            await Task.Yield();
            return true;
        }

        #endregion

        #region MsgHandling

        /// <summary>
        /// The parameter is ignored; the command only re-evaluates whether the install button is
        /// enabled.
        /// </summary>
        private void ProgramSelectionChangedExecute(object parameter)
        {
            OnPropertyChanged(nameof(CanGoToInstallation));
        }

        #endregion

        /// <summary>
        /// Forwards the language change to each entry so their translated texts refresh along with
        /// this page.
        /// </summary>
        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            foreach (var p in Programs)
            {
                p.OnLanguageChanged();
            }
            
        }

        /// <summary>
        /// No installation, or an installed major version of 25 or higher, passes without asking.
        /// Older installations get a Yes/No warning defaulting to Yes, and only Yes returns true.
        /// Example: an installed 24.x shows the prompt.
        /// </summary>
        private async Task<bool> AllowNeoInstallation()
        {
            var info = RuntimeConfiguration.GetInstallationInformation();
            if (info == null)
            {
                return true;
            }

            if (info.Version.Major >= 25)
            {
                return true;
            }

            return await MessageBoxManager.Show(Uebersetzung.TT(@"Bitte beachten Sie, dass Sie für das Update auf IxveNor neo die passende Lizenz besitzen. Die Nutzung mit einer alten Lizenz und die Rückkehr ist nach der Installation nicht mehr möglich. Wollen Sie Ihre bestehende IxveNor Version auf IxveNor neo ändern?"), Uebersetzung.TT("Update auf IxveNor neo"),MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes) == MessageBoxResult.Yes;
        }
    }
}
