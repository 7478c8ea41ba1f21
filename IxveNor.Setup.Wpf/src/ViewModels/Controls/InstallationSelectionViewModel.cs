/*
 * Describes one existing installation so the user can pick it. Its texts come from
 * InstallationInformation, checked against the packages in the setup configuration and localized
 * through RuntimeInformations' localization name and Uebersetzung. DisplayText reuses
 * AlternativeName, and PackageInformations skips packages configured as independent products.
 * IsEnabled decides from the language settings whether the entry can be chosen, and
 * OnLanguageChanged re-raises the texts built from localized lookups.
 */
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models.Extensions;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using IxveNor.Setup.Translation;

namespace IxveNor.Setup.Wpf.ViewModels.Controls
{
    public class InstallationSelectionViewModel : BaseViewModel, IInstallationSelection
    {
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

        public bool IsOldestInstallation { get; }

        public string AlternativeName
        {
            get
            {
                // Only single-instance installations try a product name: the package whose
                // independent product name equals the installation's name supplies a localized
                // display name. Every other installation, or one with no match, falls back to the
                // translated generic name.
                if (InstallationInformation.IsSingleInstanceInstallation)
                {
                    var package = SetupConfiguration
                        .Packages
                        .FirstOrDefault(x => x.Configuration.IndependentProduct?.Name == InstallationInformation.NameOfSingleInstanceInstallation);

                    if (package != null)
                    {
                        // When no display name exists for the current localization name, ?. yields
                        // null and the concatenation returns the company name followed by a single
                        // space.
                        return $"{Branding.CompanyName} " + package.Configuration.DisplayNames.FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value;
                    }
                }

                return Uebersetzung.TT("IxveNor Installation");
            }
        }

        public string DisplayText
        {
            get
            {
                var firstPart = AlternativeName ?? string.Empty;
                var version = InstallationInformation.Version.ToShortString();
                var additionalInformation = string.Empty;
                // A null IsWorkplaceInstallation counts as no workplace part.
                bool hasWorkplaceInstallation = InstallationInformation.IsWorkplaceInstallation.HasValue && InstallationInformation.IsWorkplaceInstallation.Value;
                // Single-instance installations get no suffix. Otherwise the suffix is server plus
                // workplace, server alone or workplace alone, and nothing when the installation is
                // neither.
                if (!InstallationInformation.IsSingleInstanceInstallation)
                {
                    if (InstallationInformation.IsServerInstallation)
                    {
                        if (hasWorkplaceInstallation)
                        {
                            additionalInformation = $"({Uebersetzung.TT("Server + Arbeitsplatz")})";
                        }
                        else
                        {
                            additionalInformation = $"({Uebersetzung.TT("Server")})";
                        }
                    }
                    else
                    {
                        if (hasWorkplaceInstallation)
                        {
                            additionalInformation = $"({Uebersetzung.TT("Arbeitsplatz")})";
                        }
                    }
                }

                // Both separators are always added, so an empty suffix leaves a trailing space and
                // a null AlternativeName a leading one.
                return firstPart + " " + version + " " + additionalInformation;
            }
        }

        public string InstallationPath
        {
            get { return InstallationInformation.InstallationspathAsString; }
        }

        public string Localization
        {
            get { return Uebersetzung.FormatTT("Sprachversion: {0}", InstallationInformation.Localization); }
        }

        public string InstallationType
        {
            // A non-server installation is always labelled as workplace. A server one is labelled
            // combined only when IsWorkplaceInstallation is true, and server when it is false or
            // null.
            get { return Uebersetzung.FormatTT("Installationsart: {0}", !InstallationInformation.IsServerInstallation ? Uebersetzung.TT("Arbeitsplatzinstallation") : (!InstallationInformation.IsWorkplaceInstallation.HasValue || !InstallationInformation.IsWorkplaceInstallation.Value ? Uebersetzung.TT("Serverinstallation") : Uebersetzung.TT("Server + Arbeitsplatzinstallation"))); }
        }

        public IEnumerable<string> PackageInformations
        {
            get
            {
                var text = new List<string>();
                // Lists installed, visible packages, leaving out those configured as independent
                // products. The name is the localized display name, empty if none matches the
                // language, or the raw Id when the package type is not in the setup configuration.
                foreach (var package in InstallationInformation.Packages.Where(x => x.IsInstalled))
                {
                    if (package.IsVisible)
                    {
                        var setupPackage = SetupConfiguration.Packages.FirstOrDefault(x => x.Type == package.Id);
                        if (setupPackage == null || setupPackage.Configuration.IndependentProduct == null)
                        {
                            var packageName = setupPackage != null
                                ? setupPackage.Configuration.DisplayNames.FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value ?? string.Empty
                                : package.Id;

                            // Each entry is indented, e.g. a package named Tools whose version
                            // prints as 2.1 becomes "   - Tools 2.1".
                            text.Add(string.Format("   - {0} {1}", packageName, package.Version));
                        }
                    }
                }

                return text;
            }
        }

        public ICommand SelectCommand { get; }

        public bool IsEnabled
        {
            get
            {
                if (InstallationInformation.SupportedElsterVersion == new System.Version("0.0.0.0") && 
                    !InstallationInformation.IsLegacyInstallation)
                    return true;

                if (InstallationInformation.Localization == SetupConfiguration.LanguageSettings.Kuerzel)
                    return true;

                return SetupConfiguration.LanguageSettings.ConvertableTo == InstallationInformation.Localization;
            }
        }

        private IRuntimeInformations RuntimeInformations { get; }

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            // DisplayText depends on AlternativeName, so both are raised together with the package
            // list.
            OnPropertyChanged(nameof(AlternativeName));
            OnPropertyChanged(nameof(DisplayText));
            OnPropertyChanged(nameof(PackageInformations));
        }
    }
}
