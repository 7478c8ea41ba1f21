/*
 * Backs the installation options page. LoadSettings reads the setup configuration, the selected
 * packages and the installation options from the runtime configuration. It builds one path editor
 * for each installation path and wires every edit back into the path option and, for non-main
 * paths, into matching package variables. The option toggles keep no local state: each get and set
 * goes straight to the installation options object, and every set is logged. LoadSettings has to
 * run before the view relies on the visibility flags, because they are only set and announced
 * there. Each call appends path entries without clearing the collection.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Translation;
using IxveNor.Setup.Wpf.ViewModels.Controls;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    /// <summary>
    /// Zeigt die Optionen für die Installation an 
    /// </summary>
    public class InstallationOptionsViewModel : BaseViewModel
    {
        public InstallationOptionsViewModel(
            IAppManager appManager,
            ILogger logger,
            ISetupRuntimeConfiguration configuration,
            IExternProgramsManager externProgramsManager,
            IRuntimeInformations runtimeInformations)
        {
            this.Logger = logger;
            this.RuntimeInformations = runtimeInformations;
            this.RuntimeConfiguration = configuration;

            // The button stays disabled until the awaited start completes, and a failed start is
            // only logged, after which the button is enabled again.
            this.StartDbCheckerCommand = new RelayCommand(async o =>
            {
                this.CanStartDbChecker = false;
                if (await externProgramsManager.StartDbCheckerAsync() == false)
                {
                    this.Logger.LogError("DB-Checker konnte nicht gestartet werden");
                }

                this.CanStartDbChecker = true;
            });

            this.BackToProgramSelectionCommand = new RelayCommand(o => appManager.NavigateTo<ProgramSelectorViewModel>());

            this.GoToNextInstallationStep = new RelayCommand(o =>
            {
                // This instance is recorded as the previous view before moving to the check page,
                // whereas going back to program selection records nothing.
                appManager.SetPreviousView(this);
                appManager.NavigateTo<ExecuteCheckViewModel>();
            });
        }

        public void LoadSettings()
        {
            this.Logger.LogDebug("Lade eingestellte Optionen für Ansicht");

            var currentConfiguration = this.RuntimeConfiguration.GetSetupConfiguration();
            this.IsDbCheckerVisible = currentConfiguration.CanStartDBChecker;
            this.ShowExtraOptions = currentConfiguration.ExtraOptionsAreAvailable;
            // Resets the starting flag, so the DB checker button is enabled after every load.
            this.CanStartDbChecker = true;

            var selectedPackages = this.RuntimeConfiguration.GetSelectedPackageSettings();
            // The registration text is built only when at least one selected package is COM-server
            // capable; otherwise it keeps its earlier value, which is null on the first load.
            this.CanRegisterProgramsAsComServer = selectedPackages.Any(x => x.Configuration.ComServerCapable);
            if (this.CanRegisterProgramsAsComServer)
            {
                // For each capable package this picks the display name whose key equals the
                // current localization name, or null if none matches. string.Join writes null as
                // an empty string, so capable packages named "A" and unnamed give "A, ".
                var programs =
                    from x in selectedPackages
                    where x.Configuration.ComServerCapable
                    select x.Configuration.DisplayNames.FirstOrDefault(y => y.Key == this.RuntimeInformations.GetLocalizationName())?.Value;

                this.ComServerRegistrationText = Uebersetzung.FormatTT("{0} als Com-Server registrieren", string.Join(", ", programs));
            }

            // When installation information exists, the main path is marked static and hidden;
            // when there is none, it is visible and editable.
            var versionInformations = this.RuntimeConfiguration.GetInstallationInformation();
            foreach (var path in this.RuntimeConfiguration.GetInstallationOptions().InstallationsPath)
            {
                if (path.IsMainPath)
                {
                    var pathModel = new InstallationPathViewModel
                    {
                        IsStatic = versionInformations != null,
                        IsVisible = versionInformations == null,
                        Path = path.Path,
                        Title = Uebersetzung.TT("Zielverzeichnis"),
                    };
                    // Edits to the main path are written only to the option path and never to
                    // package variables.
                    pathModel.PathChanged += (s, e) => path.Path = pathModel.Path;
                    this.ChangeableInstallationsPath.Add(pathModel);
                }
                else
                {
                    var pathModel = new InstallationPathViewModel
                    {
                        IsStatic = path.IsStatic,
                        IsVisible = path.IsStatic == false,
                        Path = path.Path,
                        Title = path.DisplayName,
                        VariableName = path.VariableName
                    };

                    // Copies the edited path into the option and into every variable named like
                    // the path's VariableName in the first selected package whose Type equals the
                    // path's ProductName.
                    var pathChanged = new Action(() =>
                    {
                        path.Path = pathModel.Path;
                        var package = selectedPackages.FirstOrDefault(x => x.Type == path.ProductName);
                        if (package != null)
                        {
                            foreach (var variable in package.Variables.Where(x => x.Name == path.VariableName))
                                variable.Result = path.Path;
                        }
                    });
                    pathModel.PathChanged += (s, e) => pathChanged();
                    // Runs once right away, so the package variables hold the initial path even if
                    // the user never edits it.
                    pathChanged();

                    this.ChangeableInstallationsPath.Add(pathModel);
                }
            }

            //onproperty changed für views
            this.OnPropertyChanged(nameof(this.IsDbCheckerVisible));
            // These are plain properties set without change events, so the view only sees the
            // loaded values after these notifications; the path collection notifies by itself.
            this.OnPropertyChanged(nameof(this.ShowExtraOptions));
            this.OnPropertyChanged(nameof(this.CanStartDbChecker));
            this.OnPropertyChanged(nameof(this.CanRegisterProgramsAsComServer));
            this.OnPropertyChanged(nameof(this.ComServerRegistrationText));
        }

        public RelayCommand StartDbCheckerCommand { get; }

        /// <summary>
        /// Inverse of DbCheckerIsStarting; the setter returns early when nothing changes, so a
        /// notification is raised only on a real transition.
        /// </summary>
        public bool CanStartDbChecker
        {
            get => this.DbCheckerIsStarting == false;
            set
            {
                if (value == (this.DbCheckerIsStarting == false))
                    return;

                this.DbCheckerIsStarting = !value;
                this.OnPropertyChanged(nameof(this.CanStartDbChecker));
            }
        }
        /// <summary>
        /// Defaults to false, so the DB checker can be started until a start is in progress.
        /// </summary>
        bool DbCheckerIsStarting { get; set; }

        public bool IsDbCheckerVisible { get; private set; }

        public bool ShouldCreateDesktopIcons
        {
            // The value lives in the runtime configuration's installation options, so other
            // readers of those options see UI changes at once.
            get => this.RuntimeConfiguration.GetInstallationOptions().ShouldCreateDesktopIcons;
            set
            {
                this.Logger.LogDebug("UI: Setze {icon} auf {value}", nameof(this.ShouldCreateDesktopIcons), value);
                this.RuntimeConfiguration.GetInstallationOptions().ShouldCreateDesktopIcons = value;
                this.OnPropertyChanged(nameof(this.ShouldCreateDesktopIcons));
            }
        }

        public bool ShouldCreateProgramIcons
        {
            get => this.RuntimeConfiguration.GetInstallationOptions().ShouldCreateProgramIcons;
            set
            {
                this.Logger.LogDebug("UI: Setze {name} auf {value}", nameof(this.ShouldCreateProgramIcons), value);
                this.RuntimeConfiguration.GetInstallationOptions().ShouldCreateProgramIcons = value;
                this.OnPropertyChanged(nameof(this.ShouldCreateProgramIcons));
            }
        }

        public bool ShouldRegisterAsProgramsComServer
        {
            get => this.RuntimeConfiguration.GetInstallationOptions().ShouldRegisterAsProgramsComServer;
            set
            {
                this.Logger.LogDebug("UI: Setze {name} auf {value}", nameof(this.ShouldRegisterAsProgramsComServer), value);
                this.RuntimeConfiguration.GetInstallationOptions().ShouldRegisterAsProgramsComServer = value;
                this.OnPropertyChanged(nameof(this.ShouldRegisterAsProgramsComServer));
            }
        }

        public bool CreateSystemRestorePoint
        {
            get => this.RuntimeConfiguration.GetInstallationOptions().CreateSystemRestorePoint;
            set
            {
                this.Logger.LogDebug(string.Format("UI: Setze {0} auf {1}", nameof(this.CreateSystemRestorePoint), value));
                this.RuntimeConfiguration.GetInstallationOptions().CreateSystemRestorePoint = value;
                this.OnPropertyChanged(nameof(this.CreateSystemRestorePoint));
            }
        }

        public bool CanRegisterProgramsAsComServer { get; private set; }
        public string ComServerRegistrationText { get; private set; }
        public bool ShowExtraOptions { get; private set; }

        public bool IsServerInstallation
        {
            get => this.RuntimeConfiguration.GetInstallationOptions().IsServerInstallation;
            set
            {
                this.Logger.LogDebug("UI: Setze {name} auf {value}", nameof(this.IsServerInstallation), value);
                this.RuntimeConfiguration.GetInstallationOptions().IsServerInstallation = value;
                this.OnPropertyChanged(nameof(this.IsServerInstallation));
            }
        }

        public bool IsWorkplaceInstallation
        {
            // The stored option is nullable, and an unset value reads as false, while the setter
            // always stores a concrete value.
            get => this.RuntimeConfiguration.GetInstallationOptions().IsWorkplaceInstallation ?? false;
            set
            {
                this.Logger.LogDebug("UI: Setze {name} auf {value}", nameof(this.IsWorkplaceInstallation), value);
                this.RuntimeConfiguration.GetInstallationOptions().IsWorkplaceInstallation = value;
                this.OnPropertyChanged(nameof(this.IsWorkplaceInstallation));
            }
        }

        ISetupRuntimeConfiguration RuntimeConfiguration { get; }

        ILogger Logger { get; }

        public ICommand BackToProgramSelectionCommand { get; }

        public ICommand GoToNextInstallationStep { get; }

        /// <summary>
        /// Sammlung der Pfade, die geändert werden können
        /// </summary>
        public ObservableCollection<InstallationPathViewModel> ChangeableInstallationsPath { get; } = new ObservableCollection<InstallationPathViewModel>();

        /// <summary>
        /// With no installation information the text is "install". If the configured version is
        /// greater it is "update", if equal "repair", and if lower "install" again; for example,
        /// configuration 2.1 against installed 2.0 yields "Aktualisieren". This property is not
        /// included in the notifications in LoadSettings.
        /// </summary>
        public string InstallationButtonText
        {
            get
            {
                var info = this.RuntimeConfiguration.GetInstallationInformation();
                if (info == null)
                    return Uebersetzung.TT("Installieren");

                var config = this.RuntimeConfiguration.GetSetupConfiguration();
                if (config.Version > info.Version) return Uebersetzung.TT("Aktualisieren");
                if (config.Version == info.Version) return Uebersetzung.TT("Reparieren");
                return Uebersetzung.TT("Installieren");
            }
        }

        /// <summary>
        /// Only the entry flagged IsMainPath has its title translated again here, since that title
        /// was translated once at load; the other titles come from the configured display names.
        /// </summary>
        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            //setze den translation key 
            this.ChangeableInstallationsPath.FirstOrDefault(x => x.IsMainPath).Title = Uebersetzung.TT("Zielverzeichnis");
        }

        IRuntimeInformations RuntimeInformations { get; }
    }
}
