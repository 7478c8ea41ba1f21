/*
 * Fills the list shown on the page after an installation with the installed products, and shows
 * the installation protocol. BuildInstalledProgramsList adds external products first; the database
 * product gets its SQL Server status, instance and password. It then adds the selected packages in
 * display order, each as a plain entry, start-button entries or executable entries, and every
 * launchable entry carries a command that starts a process or opens a URL.
 * AddStartableFilesFromRequired follows each package's Requires chain so that a package also
 * offers the startable files and buttons of packages it depends on. Entries are skipped when their
 * display name, or for executables their target path, is already in InstalledProducts.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Extensions;
using IxveNor.Setup.Controls.Generated;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.MessageBox;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Enums;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.XML.Functions;
using IxveNor.Setup.Translation;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Setup.Wpf.ViewModels.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    public class InstallationSuccessViewModel : BaseViewModel
    {
        /// <summary>
        /// Injected services, assigned once in the constructor and only read afterwards.
        /// </summary>
        private IRuntimeInformations RuntimeInformations { get; }
        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }
        private ILogger Logger { get; }
        private IRuntimeVariablesManager RuntimeVariablesManager { get; }
        private IExternProgramsManager ExternProgramsManager { get; }
        private IUserProtocollLogger UserProtocollLogger { get; }
        private IMessageBoxManager MessageBoxManager { get; }
        private ISqlServerManager SQLServerManager { get; }
        private IInstallationManager InstallationManager { get; }
        private IFunctionsManager FunctionsManager { get; }

        /// <summary>
        /// Bound list of entries; only BuildInstalledProgramsList adds to it and nothing here
        /// clears it, so repeated calls rely on the name and path checks to avoid duplicates.
        /// </summary>
        public ObservableCollection<InstalledProgramViewModel> InstalledProducts { get; } = new ObservableCollection<InstalledProgramViewModel>();

        public InstallationSuccessViewModel(
            IAppManager appManager,
            ILogger logger,
            IUserProtocollLogger userProtocollLogger,
            ISetupRuntimeConfiguration configuration,
            IRuntimeVariablesManager runtimeVariablesManager,
            IExternProgramsManager externProgramsManager,
            IRuntimeInformations runtimeInformations,
            IMessageBoxManager messageBoxManager,
            ISqlServerManager sqlServerManager,
            IInstallationManager installationManager,
            IFunctionsManager functionsManager)
        {
            RuntimeInformations = runtimeInformations;
            RuntimeConfiguration = configuration;
            Logger = logger;
            RuntimeVariablesManager = runtimeVariablesManager;
            ExternProgramsManager = externProgramsManager;
            UserProtocollLogger = userProtocollLogger;
            MessageBoxManager = messageBoxManager;
            SQLServerManager = sqlServerManager;
            InstallationManager = installationManager;
            FunctionsManager = functionsManager;

            // appManager is not stored; only this lambda captures it.
            CloseSetup = new RelayCommand(o => appManager.Shutdown());
        }

        public ICommand CloseSetup { get; }

        public void OpenProtocoll()
        {
            // The full-protocol button is always present; a SQL Server button may follow it.
            var buttons = new List<MessageBoxAdditionalButton>();

            buttons.Add(new MessageBoxAdditionalButton { Text = Uebersetzung.TT("Vollständiges Protokoll anzeigen"), Command = new RelayCommand(o =>
            {
                // The protocol path is read when the button is clicked, not when the dialog is
                // built.
                ExternProgramsManager.OpenFile(UserProtocollLogger.GetProtocollPath());
            }) });

            // The SQL Server button appears only when WasTryedToInstall returns true and its
            // protocol path is neither null nor whitespace.
            if (SQLServerManager.WasTryedToInstall())
            {
                var sqlServerProtocollPath = SQLServerManager.GetProtocollPath();
                if (sqlServerProtocollPath != null && !sqlServerProtocollPath.IsEmptyOrWhitespace())
                {
                    buttons.Add(new MessageBoxAdditionalButton { Text = Uebersetzung.TT("SQL Server Protokoll anzeigen"), Command = new RelayCommand(o =>
                    {
                        ExternProgramsManager.OpenFile(SQLServerManager.GetProtocollPath());
                    }) });
                }
            }
            Logger.LogDebug("Öffne Protokoll");
            // Each protocol entry is a delegate; Select invokes them lazily, as the message box
            // enumerates the lines.
            MessageBoxManager.ShowMultiLineMessage(UserProtocollLogger.GetUserProtocoll().Select(x => x()), Uebersetzung.TT("Installationsprotokoll"), buttons);
        }

        /// <summary>
        /// Depth-first walk over Requires: for each required type it takes the first installed
        /// package of that type and appends that package's UI-startable files and start buttons. It
        /// then recurses into that package's own requirements. Required types with no installed
        /// package are skipped together with everything they require.
        /// </summary>
        private void AddStartableFilesFromRequired(PackageSettings product, IEnumerable<PackageSettings> installedPackages, IEnumerable<ProductSettings> installedFiles, List<ProductSettings> executables, List<StartButton> startButtons)
        {
            foreach (var req in (product.Configuration?.Requires))
            {
                var requiredPackage = installedPackages.FirstOrDefault(x => x.Type == req);
                if (requiredPackage != null)
                {
                    // A package reached through two requirement paths adds its files twice; the
                    // caller's executable loop drops the repeats by target path.
                    executables.AddRange(installedFiles.Where(x => x.Product == requiredPackage.Type && x.CanBeStartedFromUi));
                    startButtons.AddRange(requiredPackage.Configuration?.StartButtons ?? new List<StartButton>());
                    AddStartableFilesFromRequired(requiredPackage, installedPackages, installedFiles, executables, startButtons);
                }
            }
        }

        /// <summary>
        /// Returns true whenever it completes; it is async only because external-product success is
        /// queried through InstallationManager.
        /// </summary>
        public async Task<bool> BuildInstalledProgramsList()
        {
            var selectedPackages = RuntimeConfiguration.GetSelectedPackageSettings();
            var selectedExternProducts = RuntimeConfiguration.GetSelectedExternProducts();
            var icons = RuntimeConfiguration.GetIcons();
            var setupConfiguration = RuntimeConfiguration.GetSetupConfiguration();
            var installerOptions = RuntimeConfiguration.GetInstallationOptions();
            var allInstalledPackages = RuntimeConfiguration.GetAllPackagesToInstall();
            var setupVariables = RuntimeConfiguration.GetSetupVariables();

            Logger.LogDebug("Erzeuge Liste für die Anzeige der startbaren Programme am Ende einer Installation");

            // External products without DisplayNames get no entry.
            foreach (var product in selectedExternProducts)
            {
                if (product.DisplayNames != null)
                {
                    // Null when no display name matches the current localization; a second product
                    // that also resolves to null is then skipped by the name check.
                    var name = product.DisplayNames.FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value;
                    if (!InstalledProducts.Any(x => x.Name == name))
                    {
                        var newItem = new InstalledProgramViewModel
                        {
                            Icon = icons.GetBitmapWithPath(product.Icon),
                            Name = name,
                            ShowStatusLabel = true,
                        };
                        // The database product is recognised by matching its name against
                        // DatabaseSettings.Name; every other external product asks
                        // InstallationManager by name whether its installation succeeded.
                        if (setupConfiguration.DatabaseSettings?.Name == product.Name)
                        {
                            var sqlInstanceName = installerOptions.SqlInstanceName;
                            // A password equal to the standard password is shown as is; any other
                            // password is masked as five asterisks.
                            var password = installerOptions.SqlPassword != setupConfiguration.DatabaseSettings.StandardPassword
                                ? "*****"
                                : setupConfiguration.DatabaseSettings.StandardPassword;

                            // For the database product, success and hint come from
                            // SQLServerManager rather than InstallationManager.
                            newItem.HasInstallationError = !SQLServerManager.GetInstallationSucceded();
                            newItem.HasHint = SQLServerManager.GetHasHint();
                            // Instance and password are shown only when the SQL Server
                            // installation succeeded.
                            if (!newItem.HasInstallationError)
                                newItem.ExtraInfoText = $"{Uebersetzung.TT("Instanz")}: {sqlInstanceName}, {Uebersetzung.TT("Passwort")}: {password}";
                        }
                        else
                            newItem.HasInstallationError = !(await InstallationManager.GetInstallationOfExternProductWasSuccessfull(product.Name));
                        // Only external product entries set ShowStatusLabel, so only they display
                        // the success or error state.
                        Logger.LogDebug("Füge startbares externes Programm hinzu {param}", newItem);
                        InstalledProducts.Add(newItem);
                    }
                }
            }
            // Orders packages so that each top-level package is followed directly by its selected
            // features. Example: A (Position 1, Features [C]), B (Position 2), C (Position 3)
            // gives A, C, B. Positions compare as numbers; one that cannot be parsed counts as 0.
            static double Position(PackageSettings package) => double.TryParse(package.Configuration.Position, out var position) ? position : 0;
            var packages = new List<PackageSettings>();
            foreach (var product in selectedPackages.OrderBy(Position))
            {
                // A package named in any selected package's Features is not placed at top level;
                // it is added right after its parent instead. Only one level is flattened: if A
                // has feature C and C has feature D, the list gets A then C, and D appears
                // nowhere.
                if (!selectedPackages.Any(x => x.Configuration.Features?.Contains(product.Type) ?? false))
                {
                    packages.Add(product);
                    foreach (var subProduct in selectedPackages.Where(x => product.Configuration.Features.Contains(x.Type)).OrderBy(Position))
                    {
                        packages.Add(subProduct);
                    }
                }
            }
            // Files of every file information, flattened; the query is deferred and re-evaluated
            // wherever it is enumerated.
            var allInstalledFiles = setupConfiguration.FileInformations.SelectMany(x => x.ProductSettings);
            foreach (var product in packages)
            {
                // Packages without an icon get no entry of any kind.
                if (!ComparablePath.IsNullOrEmpty(product.Configuration.Icon))
                {
                    var name = product.Configuration.DisplayNames.FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value;
                    // A package whose display name already has an entry, for example from an
                    // external product, is skipped completely.
                    if (!InstalledProducts.Any(x => x.Name == name))
                    {
                        var exceutables = new List<ProductSettings>();
                        exceutables.AddRange(allInstalledFiles.Where(x => x.Product == product.Type && x.CanBeStartedFromUi));

                        // A copy, so the required packages' buttons are not added to the
                        // package's own list.
                        var startButtons = (product.Configuration?.StartButtons ?? new List<StartButton>()).ToList();
                        // Measured before the required packages are merged in, so a package with
                        // nothing startable of its own still gets a plain entry even if its
                        // requirements add buttons or files.
                        var productHasCanStartExe = exceutables.Any() || startButtons.Any();

                        AddStartableFilesFromRequired(product, allInstalledPackages, allInstalledFiles, exceutables, startButtons);

                        // The plain entry is additionally gated by the package's visibility
                        // condition, evaluated over the package variables followed by the setup
                        // variables.
                        if (!productHasCanStartExe && RuntimeVariablesManager.ConditionMet(product.GetVisibleInProductsList(), product.Variables.Concat(setupVariables)))
                        {
                            Logger.LogDebug("Füge nicht startbares Programm hinzu {name}", name);
                            InstalledProducts.Add(new InstalledProgramViewModel
                            {
                                Icon = icons.GetBitmapWithPath(product.Configuration.Icon),
                                Name = name,
                            });
                        }

                        // Each start button becomes its own entry with the package's name and
                        // icon; a button with neither URL nor exe path is ignored, and an exe path
                        // takes precedence when both are set.
                        foreach (var startButton in startButtons)
                        {
                            Logger.LogDebug("Füge Startbbutton für Programm {name} hinzu", name);
                            var exePath = startButton.ExePath?.NormalizedPath;
                            var url = startButton.Url;
                            if (!string.IsNullOrEmpty(url) || !string.IsNullOrEmpty(exePath))
                            {
                                var newItem = new InstalledProgramViewModel
                                {
                                    Icon = icons.GetBitmapWithPath(product.Configuration.Icon),
                                    Name = name,
                                };
                                if (!string.IsNullOrEmpty(exePath))
                                {
                                    // Placeholders in the exe path are resolved now, while the
                                    // list is built, with setup variables before package
                                    // variables.
                                    var targetPath = new ComparablePath(RuntimeVariablesManager.GetValue(exePath, setupVariables.Concat(product.Variables)));

                                    // The command is always assigned, but the start button is
                                    // shown only for server installations.
                                    newItem.ShowStartButton = installerOptions.IsServerInstallation;
                                    newItem.StarteProgrammCommand = new RelayCommand(async o =>
                                    {
                                        await ExternProgramsManager.StartProcessAsync(new ProcessStartInfo(targetPath.NormalizedPath)
                                        {
                                            WorkingDirectory = Path.GetDirectoryName(targetPath.NormalizedPath),
                                        });
                                    });
                                    InstalledProducts.Add(newItem);
                                }
                                else if (!string.IsNullOrEmpty(url))
                                {
                                    // The URL field is treated as a path, and the install path is
                                    // determined while the list is built.
                                    var exeFilePath = FunctionsManager.DetermineInstallPath(new ComparablePath(url), setupVariables.Concat(product.Variables));

                                    newItem.ShowStartButton = installerOptions.IsServerInstallation;
                                    newItem.StarteProgrammCommand = new RelayCommand(async o =>
                                    {
                                        // The actual URL is worked out from the exe path only at
                                        // click time, using the package variables alone.
                                        var func = new GetUrlFromExePath { Name = SetupFunktionen.ErmittleUrlAusExePfad, ExeFilePath = exeFilePath };
                                        var urlPath = FunctionsManager.ExecuteFunctionAndReturnValue(func, product.Variables);
                                        // If no URL can be worked out, the user sees an error box
                                        // and the failure is recorded in the user protocol.
                                        if (string.IsNullOrWhiteSpace(urlPath))
                                        {
                                            await MessageBoxManager.Show(Uebersetzung.TT("Die Server URL konnte automatisch nicht ermittelt werden."), Uebersetzung.TT("Fehler"),
                                            MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);

                                            UserProtocollLogger.LogProtocoll(() => $"Url konnte aus dem Pfad \"{exeFilePath}\" nicht ermittelt werden.", false);
                                        }
                                        else
                                        {
                                            // rundll32 with url.dll,FileProtocolHandler hands the
                                            // URL to the system's default handler for it.
                                            await ExternProgramsManager.StartProcessAsync(new ProcessStartInfo("rundll32", $"url.dll,FileProtocolHandler {urlPath}")
                                            {
                                                UseShellExecute = true
                                            });
                                        }
                                    });
                                    InstalledProducts.Add(newItem);
                                }
                            }
                        }

                        // Covers the package's own startable files plus those gathered from its
                        // required packages.
                        foreach (var executable in exceutables)
                        {
                            // Files whose owning package is not among the packages to install are
                            // skipped, as are files whose target path already has an entry.
                            var exectuableParentProduct = allInstalledPackages.FirstOrDefault(x => x.Type == executable.Product);
                            if (exectuableParentProduct != null && !InstalledProducts.Any(x => x.TargetPath == executable.TargetPath.NormalizedPath))
                            {
                                // Name fallback: the file's localized name, then its owning
                                // package's, then the current package's name.
                                var exceutableName = executable.DisplayNames?.FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value
                                    ?? exectuableParentProduct.Configuration?.DisplayNames?.FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value
                                    ?? name;

                                // The owning package's icon is used when it is non-null and not
                                // whitespace; otherwise the current package's icon is used, so a
                                // file from a required package without an icon shows the requiring
                                // package's icon.
                                var icon = (exectuableParentProduct.Configuration?.Icon != null
                                            ? (exectuableParentProduct.Configuration.Icon.IsEmptyOrWhitespace()
                                            ? product.Configuration?.Icon : exectuableParentProduct.Configuration.Icon)
                                            : product.Configuration?.Icon);

                                var newItem = new InstalledProgramViewModel
                                {
                                    Icon = icons.GetBitmapWithPath(icon),
                                    Name = exceutableName,
                                    TargetPath = executable.TargetPath.NormalizedPath,
                                };

                                newItem.StarteProgrammCommand = new RelayCommand(async o =>
                                {
                                    // Built at click time as a new list so setupVariables is not
                                    // modified; the owning package's variables are used when it
                                    // has any, else the current package's.
                                    var variables = setupVariables.ToList();
                                    variables.AddRange(exectuableParentProduct.Variables.Any() ? exectuableParentProduct.Variables : product.Variables);

                                    // Doubled backslashes left by substitution are collapsed, so
                                    // C:\Prog\\App.exe becomes C:\Prog\App.exe.
                                    var exePath = RuntimeVariablesManager.GetValue(executable.TargetPath.NormalizedPath, variables).Replace("\\\\", "\\");

                                    // The working directory is set to the executable's own folder.
                                    await ExternProgramsManager.StartProcessAsync(new ProcessStartInfo(exePath)
                                    {
                                        WorkingDirectory = Path.GetDirectoryName(exePath),
                                    });
                                });
                                // As with start buttons, the button is visible only for server
                                // installations.
                                newItem.ShowStartButton = installerOptions.IsServerInstallation;
                                InstalledProducts.Add(newItem);
                            }
                        }
                    }
                }
            }

            return true;
        }
    }
}
