/*
 * Represents one package in the program selection list and works out what the setup would do with
 * it. The constructor compares the setup's version with the installed one and fixes SelectedOption
 * once. The remaining members derive from that option, the package configuration and PackageInfo:
 * the localized name and description, the enabled and disabled labels, whether the user may change
 * the planned action, and the sort position and indent. IsSelected stores the user's choice but
 * always reads true for packages added automatically.
 */
using IxveNor.Logging;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models.Enums;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;
using System;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using IxveNor.Setup.Translation;
using System.Windows.Media;

namespace IxveNor.Setup.Wpf.ViewModels.Controls
{
    public class ProgramSelectionViewModel : BaseViewModel, IProgramSelection
    {
        private PackageSettings PackageSettings { get; }

        private PackageInfo PackageInfo { get; }

        private Version SetupVersion { get; }

        /// <summary>
        /// A repair caused by a language switch may not be changed by the user, see
        /// PlannedActionCanBeChanged.
        /// </summary>
        private bool IsLocalizationSwitch { get; }

        public ProgramSelectionViewModel(PackageSettings package,
            PackageInfo packageInfo,
            BitmapImage icon,
            Version version,
            bool isLocalizationSwitch,
            ICommand checkedChangedCommand,
            IRuntimeInformations runtimeInformations,
            IRuntimeConfiguration runtimeConfiguration)
        {
            RuntimeInformations = runtimeInformations;
            RuntimeConfiguration = runtimeConfiguration;
            PackageSettings = package;
            PackageInfo = packageInfo;
            SetupVersion = version;
            IsLocalizationSwitch = isLocalizationSwitch;
            Icon = icon;
            // The position text is parsed with the current culture; unparsable text leaves 0.
            double.TryParse(package.Configuration.Position, out double result);
            Position = result;
            CheckedChangedCommand = checkedChangedCommand;
            // Packages with their own status detection compare internal versions on both sides.
            // Others compare the package version for this setup version with the installed
            // version.
            var versionSetup = package.Configuration.HasOwnStatusDetection ? package.InternVersion : package.Version(SetupVersion);
            var versionInstalled = package.Configuration.HasOwnStatusDetection ? packageInfo.InternVersion : packageInfo.Version;

            // A package that is not installed gives Add. An installed one gives Update when older,
            // Downgrade when newer and Repair when equal, e.g. 1.0 installed against 2.0 in the
            // setup yields Update. No other option is ever chosen here, and the getter-only
            // property stays fixed afterwards.
            SelectedOption = ProgramSelectionOptions.Add;
            if (packageInfo.IsInstalled)
            {
                if (versionInstalled < versionSetup) SelectedOption = ProgramSelectionOptions.Update;
                else if (versionInstalled > versionSetup) SelectedOption = ProgramSelectionOptions.Downgrade;
                else SelectedOption = ProgramSelectionOptions.Repair;
            }
        }

        public bool IsLastProduct { get; set; }

        #region Interface IProgramSelection

        public BitmapImage Icon
        {
            get;
        }

        /// <summary>
        /// Entries sort by Position; SetFeaturePosition replaces the constructor's value.
        /// </summary>
        public double Position { get; private set; }

        public StackPanel Description
        {
            get
            {
                // A new panel is built on every read, so each binding update gets fresh controls.
                var panel = new StackPanel();

                var description =
                      PackageSettings
                     .Configuration
                     .Descriptions
                         .FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?
                         .Value ?? Uebersetzung.TT("Beschreibungstext nicht gefunden");

                // Escaped ampersands are restored, then {lineBreak} splits the text. For example,
                // "A{lineBreak}{lineBreak}B" gives "A", "" and "B", which become a wrapping
                // TextBlock, a transparent 10-unit separator as spacing, and another TextBlock.
                foreach (var text in description.Replace("&amp;", "&").Split(new[] { "{lineBreak}" }, StringSplitOptions.None))
                {
                    if (string.IsNullOrWhiteSpace(text))
                    {
                        panel.Children.Add(new Separator
                        {
                            Height = 10,
                            Foreground = new SolidColorBrush(Colors.Transparent),
                            Background = new SolidColorBrush(Colors.Transparent)
                        });
                    }
                    else
                    {
                        panel.Children.Add(new TextBlock
                        {
                            Text = text,
                            TextWrapping = TextWrapping.Wrap
                        });
                    }
                }

                return panel;
            }
        }

        public string Name
        {
            get
            {
                // Null when no display name exists for the current localization name.
                return PackageSettings
                            .Configuration
                            .DisplayNames
                             .FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?
                             .Value;
            }
        }

        private bool ProgramShouldBeInstalled { get; set; }

        public bool IsSelected
        {
            get
            {
                // Automatically added packages always read as selected, whatever value the setter
                // stored; the setter still raises the change.
                if (PackageInfo.AutomaticallyAddToInstallation)
                    return true;

                return ProgramShouldBeInstalled;
            }
            set
            {
                ProgramShouldBeInstalled = value;

                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool PlannedActionCanBeChanged
        {
            get
            {
                // Checks run in this order. Automatic packages and downgrades are fixed. A repair
                // is fixed when the configuration locks the status or a language switch forces it.
                // An update is fixed when an installed package is locked or the package must be
                // actualized. Any other option is fixed only when locked, and when installation
                // information exists, only for installed packages. Everything else may be changed.
                if (PackageInfo.AutomaticallyAddToInstallation)
                    return false;

                switch (SelectedOption)
                {
                    case ProgramSelectionOptions.Downgrade:
                        return false;
                    
                    case ProgramSelectionOptions.Repair:
                    {
                        if (PackageSettings.Configuration?.InstallationStatusCanNotBeChanged ?? false)
                        {
                            return false;
                        }

                        // Auf Grund von Sprachänderungen muss hier eine Reparatur durchgeführt werden.
                        // Da jedoch sicherheistehalber der Nutzer nicht dies auch ändern kann, soll er auch keine weiten
                        // Aktionen ausführen können, da sonst unter Umständen Fehler entstehen.
                        if (IsLocalizationSwitch)
                        {
                            return false;
                        }

                        break;
                    }
                    
                    case ProgramSelectionOptions.Update:
                    {
                        if (PackageInfo.IsInstalled)
                        {
                            if (PackageSettings.Configuration?.InstallationStatusCanNotBeChanged ?? false)
                            {
                                return false;
                            }
                        }

                        // MustBeActualized applies to every update, installed or not.
                        if (PackageSettings.Configuration.MustBeActualized)
                        {
                            return false;
                        }
                        break;
                    }

                    default:
                    {

                        // Repeatable-Setup
                        if (RuntimeConfiguration.GetInstallationInformation() == null)
                        {
                            if (PackageSettings.Configuration?.InstallationStatusCanNotBeChanged ?? false)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (PackageInfo.IsInstalled)
                            {
                                if (PackageSettings.Configuration?.InstallationStatusCanNotBeChanged ?? false)
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    }
                }

                return true;
            }
        }

        public ProgramSelectionOptions SelectedOption { get; }

        public void SetFeaturePosition(double parentPosition)
        {
            double.TryParse(PackageSettings.Configuration.Position, out double result);
            // Feature positions nest below the parent: parent 3 with own position "2" gives 3.2.
            // Unparsable text gives 0, so the feature takes the parent's position exactly.
            Position = result / 10 + parentPosition;

            // Indent stays 0 unless this method runs, so only entries placed under a parent are
            // indented.
            Indent = 50;
        }

        public bool IsAlreadyInstalled
        {
            get
            {
                // A missing PackageInfo counts as not installed.
                return PackageInfo?.IsInstalled ?? false;
            }
        }

        public int Indent
        {
            get;
            private set;
        }

        public string Id
        {
            get { return PackageSettings.Type; }
        }

        public string EnabledText
        {
            get 
            {
                // Downgrade, NotIncluded and any other option not listed here return null.
                switch (SelectedOption)
                {
                    case ProgramSelectionOptions.Installed:
                        return Uebersetzung.TT("installiert");
                    case ProgramSelectionOptions.Add:
                        return Uebersetzung.TT("hinzufügen");
                    case ProgramSelectionOptions.Update:
                        return Uebersetzung.TT("aktualisieren");
                    case ProgramSelectionOptions.Repair:
                        return Uebersetzung.TT("reparieren");
                    case ProgramSelectionOptions.Uninstall:
                        return Uebersetzung.TT("deinstallieren");
                }

                return null;
            }
        }

        public string DisabledText
        {
            get
            {
                // Options not listed here return null.
                switch (SelectedOption)
                {
                    case ProgramSelectionOptions.Installed:
                        return Uebersetzung.TT("nicht installiert");
                    case ProgramSelectionOptions.Downgrade:
                        return Uebersetzung.TT("nicht möglich");
                    case ProgramSelectionOptions.Add:
                        return Uebersetzung.TT("nicht hinzufügen");
                    case ProgramSelectionOptions.Update:
                        return Uebersetzung.TT("nicht aktualisieren");
                    case ProgramSelectionOptions.Repair:
                        return Uebersetzung.TT("nicht reparieren");
                    case ProgramSelectionOptions.NotIncluded:
                        return Uebersetzung.TT("nicht enthalten");
                    case ProgramSelectionOptions.Uninstall:
                        return Uebersetzung.TT("nicht deinstallieren");
                }

                return null;
            }
        }

        public ICommand CheckedChangedCommand { get; }

        public IRuntimeInformations RuntimeInformations { get; }

        public IRuntimeConfiguration RuntimeConfiguration { get; }

        #endregion

        public override void OnLanguageChanged()
        {
            // Raises the four texts looked up by localization name or translated, so bindings
            // fetch them again in the new language.
            base.OnLanguageChanged();

            OnPropertyChanged(nameof(Description));
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(EnabledText));
            OnPropertyChanged(nameof(DisabledText));
        }
    }
}
