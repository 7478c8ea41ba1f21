/*
 * Presents one installation found on the machine as a selectable entry in the uninstaller's
 * instance list. Its texts are computed on each read from the InstallationInformation record and
 * that installation's InstallerSetup. Package display names are chosen by the current localization
 * name from RuntimeInformations. IsEnabled decides whether the entry may be picked by comparing
 * the installation's localization with the setup's language settings. SelectCommand is supplied by
 * whoever creates the entry, and OnLanguageChanged raises notifications so that bound texts are
 * computed again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Extensions;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Translation;

namespace IxveNor.Setup.Uninstaller.Wpf.ViewModels
{
    public class InstallationSelectionViewModel : BaseViewModel, IInstallationSelection
    {
        private IRuntimeInformations RuntimeInformations { get; }
        private InstallationInformation InstallationInformation { get; }
        private InstallerSetup SetupConfiguration { get; }

        public InstallationSelectionViewModel(InstallerSetup setupConfiguration,
            InstallationInformation installationInformation,
            ICommand selectInstallationCommand,
            bool isOldestInstallation,
            IRuntimeInformations runtimeInformations)
        {
            RuntimeInformations = runtimeInformations;
            InstallationInformation = installationInformation;
            SetupConfiguration = setupConfiguration;
            IsOldestInstallation = isOldestInstallation;
            SelectCommand = selectInstallationCommand;
        }

        public string DisplayText
        {
            get
            {
                var alternativeName = AlternativeName ?? string.Empty;
                var version = InstallationInformation.Version.ToShortString();

                var additionString = string.Empty;

                // IsWorkplaceInstallation is nullable, and "is true" treats null the same as
                // false.
                bool isWorkplace = InstallationInformation.IsWorkplaceInstallation is true;

                // Single-instance installations get no suffix, which leaves a trailing space. For
                // example, name "N", version "2.1", server plus workplace gives "N 2.1 (Server +
                // Arbeitsplatz)", with the bracket text as returned by Uebersetzung.TT.
                if (!InstallationInformation.IsSingleInstanceInstallation)
                {
                    if (InstallationInformation.IsServerInstallation)
                    {
                        if (isWorkplace)
                        {
                            additionString = $"({Uebersetzung.TT("Server + Arbeitsplatz")})";
                        }
                        else
                        {
                            additionString = $"({Uebersetzung.TT("Server")})";
                        }
                    }
                    else if (isWorkplace)
                    {
                        additionString = $"({Uebersetzung.TT("Arbeitsplatz")})";
                    }
                }

                return $"{alternativeName} {version} {additionString}";
            }
        }

        public string AlternativeName
        {
            get
            {
                // Only single-instance installations can get a product-specific name. A package
                // matches when its IndependentProduct name equals the installation's
                // single-instance name; with no match, the generic text below is returned.
                if (InstallationInformation.IsSingleInstanceInstallation)
                {
                    var package = SetupConfiguration.Packages
                        .FirstOrDefault(x => x.Configuration.IndependentProduct?.Name == InstallationInformation.NameOfSingleInstanceInstallation);

                    if (package is not null)
                    {
                        // When no display name exists for the current localization, displayName is
                        // null and the result is the company name followed by a space.
                        string displayName = package.Configuration.DisplayNames.FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value;

                        return $"{Branding.CompanyName} {displayName}";
                    }
                }

                return Uebersetzung.TT("IxveNor Installation");
            }
        }

        public string InstallationPath => InstallationInformation.InstallationspathAsString;
        public string Localization => Uebersetzung.FormatTT("Sprachversion: {0}", InstallationInformation.Localization);

        public string InstallationType
        {
            get
            {
                // A non-server installation is reported as a workplace installation whatever
                // IsWorkplaceInstallation holds. A server installation adds the workplace part
                // only when that flag is true.
                string type = InstallationInformation.IsServerInstallation
                    ? (InstallationInformation.IsWorkplaceInstallation is true
                        ? Uebersetzung.TT("Server + Arbeitsplatzinstallation")
                        : Uebersetzung.TT("Serverinstallation"))
                    : Uebersetzung.TT("Arbeitsplatzinstallation");

                return Uebersetzung.FormatTT("Installationsart: {0}", type);
            }
        }

        public IEnumerable<string> PackageInformations
        {
            get
            {
                List<string> packageList = new();

                // Lists the packages that are installed, visible and not independent products, one
                // line each: three spaces, a dash, the display name and the version.
                var packages = InstallationInformation.Packages.Where(x => x.IsInstalled);

                foreach (PackageInfo package in packages)
                {
                    if (!package.IsVisible) continue;

                    // Setup packages are matched by Type against the installed package Id. An
                    // unknown package falls back to its Id as the name. A known package without a
                    // display name for the current localization gets an empty name.
                    var packageInformation = SetupConfiguration.Packages.FirstOrDefault(x => x.Type == package.Id);

                    if (packageInformation?.Configuration.IndependentProduct is not null) continue;

                    string name = packageInformation is not null
                        ? packageInformation.Configuration.DisplayNames.FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value ?? string.Empty
                        : package.Id;

                    packageList.Add($"   - {name} {package.Version}");
                }

                return packageList;
            }
        }

        public bool IsOldestInstallation { get; }

        public ICommand SelectCommand { get; }

        public bool IsEnabled
        {
            get
            {
                if (InstallationInformation.SupportedElsterVersion == new System.Version("0.0.0.0")
                    && !InstallationInformation.IsLegacyInstallation)
                {
                    return true;
                }

                if (InstallationInformation.Localization == SetupConfiguration.LanguageSettings.Kuerzel)
                {
                    return true;
                }

                return SetupConfiguration.LanguageSettings.ConvertableTo == InstallationInformation.Localization;
            }
        }

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // These are computed properties, so bindings refresh them only when notified here.
            OnPropertyChanged(nameof(AlternativeName));
            OnPropertyChanged(nameof(DisplayText));
            OnPropertyChanged(nameof(PackageInformations));
        }
    }
}
