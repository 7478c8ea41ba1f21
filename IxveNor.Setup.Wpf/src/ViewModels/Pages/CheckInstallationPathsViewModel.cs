/*
 * Checks the target folders of an installation or update before it starts, and creates the ones
 * that are missing. CheckInstallationPaths walks every non-static installation path and checks it
 * in order: path syntax (IsValidPath), that the drive or UNC root exists, overlap with other
 * installations on new installs, write rights, and free space for a new install's main path
 * (CheckEnoughSpaceOnDisk). The first path that fails ends the walk with a translated message. For
 * updates it then checks, through CheckEnoughBackupSpaceOnDisk, that the executing directory can
 * hold a backup. Its result lists the missing folders as the string list CreateInstallationPaths
 * takes, and the two message-box methods display the error text.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.Models;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using IxveNor.Setup.Translation;
using IxveNor.Setup.Wpf.Manager;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    public class CheckInstallationPathsViewModel : BaseViewModel
    {
        public CheckInstallationPathsViewModel(IAppManager appManager, ILogger logger, ISetupRuntimeConfiguration configuration, IFileSystemManager fileSystemManager, IRuntimeInformations runtimeInformations, IMessageBoxManager messageBoxManager)
        {
            RuntimeConfiguration = configuration;
            Logger = logger;
            FileSystemManager = fileSystemManager;
            RuntimeInformations = runtimeInformations;
            MessageBoxManager = messageBoxManager;
            AppManager = appManager;
        }

        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }
        private ILogger Logger { get; }
        private IFileSystemManager FileSystemManager { get; }
        private IRuntimeInformations RuntimeInformations { get; }
        private IMessageBoxManager MessageBoxManager { get; }
        private IAppManager AppManager { get; }

        /// <summary>
        /// Tries every path even after one fails, and collects the failures in their normalized
        /// form rather than as given. An empty input list yields (true, empty list).
        /// </summary>
        public async Task<(bool Success, List<string> ErrorPaths)> CreateInstallationPaths(List<string> createPaths)
        {
            Logger.LogDebug("Erzeuge Installationspfade...");

            var errorPaths = new List<string>();
            foreach (var path in createPaths.Select(x => new ComparablePath(x)))
            {
                if (!await FileSystemManager.DirectoryCreateAsync(path))
                {
                    errorPaths.Add(path.NormalizedPath);
                }
            }
            // Success is true only when no directory creation returned false.
            return (!errorPaths.Any(), errorPaths);
        }
        /// <summary>
        /// Always returns true once the dialog has been closed, whatever button was pressed.
        /// </summary>
        public async Task<bool> ShowInstallationNotPossible(string error)
        {
            await MessageBoxManager.Show(error, Uebersetzung.TT("Installation nicht möglich"), MessageBoxButton.OK, MessageBoxImage.Error);
            return true;
        }
        public async Task<MessageBoxResult> AskUserIfInstallationInSpiteOfErrors(string error)
        {
            // The Yes/No question defaults to No, so the installation only continues past errors
            // if the user actively agrees.
            return await MessageBoxManager.Show(error, Uebersetzung.TT("Fehler bei der Prüfung für die Installation"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, 250);
        }
        /// <summary>
        /// The returned NoErrorFound is true when the error text is null or empty.
        /// ErrorPreventsInstallation is set only by the overlap check. CreateInstallationPaths
        /// holds the missing folders of the paths that passed every check before any break.
        /// </summary>
        public async Task<(bool NoErrorFound, bool ErrorPreventsInstallation, List<string> CreateInstallationPaths, string Error)> CheckInstallationPaths()
        {
            // This starts empty, but each successful IsValidPath call resets it to null through
            // the out parameter. The final IsNullOrEmpty test treats both as no error.
            var error = string.Empty;
            var errorPreventsInstallation = false;
            var createInstallationPaths = new List<string>();

            Logger.LogInformation("Prüfe die Installationspfade");

            try
            {
                // Lazy query: it is enumerated again on every Any call in the overlap check below.
                var otherInstallationPaths = RuntimeConfiguration.GetInstallations().Select(x => x.Installationspath);
                // Prüfe den Installationspfad
                var installationPaths = RuntimeConfiguration.GetInstallationOptions().InstallationsPath;
                // Wenn ein einzelproduktinstallation geplant ist kann an einen
                // eigenen Ort installiert werden.
                var singleInstancePackages = RuntimeConfiguration.GetSinglePackageInstallations();
                // Products installed on their own may use their own folder, so their paths are
                // also treated as taken for every other path of this installation.
                var singleInstanceInstallationPaths = installationPaths
                    .Where(x => singleInstancePackages
                    .Any(y => y.Id == x.ProductName));
                // With no stored installation information the run counts as a new installation.
                // That state decides the overlap check, the main-path space check and the update
                // backup check.
                bool newInstallation = RuntimeConfiguration.GetInstallationInformation() == null;

                // Static paths are skipped entirely and are never validated, checked for rights or
                // created.
                foreach (var path in installationPaths.Where(x => !x.IsStatic))
                {
                    Logger.LogInformation("Prüfe Pfad: '{path}'", path.Path);
                    // Prüfe den Installationsordner
                    if (!IsValidPath(path, out error))
                    {
                        // IsValidPath has already set the message, so leaving the loop is enough.
                        break;
                    }
                    // Hole den Root des Pfades
                    var comparablePath = new ComparablePath(path.Path);
                    // The root is taken from the normalized path, e.g. the drive of "C:\Beispiel".
                    // The check below rejects drives or shares that are missing or unreachable.
                    var root = FileSystemManager.DirectoryRoot(comparablePath);

                    // Prüfe, ob der Root existiert.
                    Logger.LogInformation("Prüfe ob das Rootverzeichnis ({root}) existiert.", root);
                    if (!FileSystemManager.PathExists(root))
                    {
                        error = Uebersetzung.TT("Das angegebene Laufwerk bzw. der UNC-Pfad existiert nicht oder es kann nicht darauf zugegriffen werden. Wählen Sie bitte einen anderen Ordner.");
                        Logger.LogError("Das Rootverzeichnis existiert nicht.");
                        break;
                    }

                    // Bei der Neuinstallation kann es nicht zu Überschneidungen mit dem 
                    // Root Ordner kommen.
                    if (newInstallation)
                    {
                        Logger.LogInformation("Prüfe ob Pfadüberlappungen mit anderen Installationen exisitieren.");
                        var normalizedPath = comparablePath.NormalizePath();
                        // A new path must not equal the path of an existing installation, nor the
                        // path of another single-package product in this run. The reference
                        // comparison x != path keeps a single-package path from clashing with
                        // itself.
                        if (otherInstallationPaths.Any(x => x.NormalizePath().IsEqual(normalizedPath))
                            || singleInstanceInstallationPaths.Any(x => x != path && new ComparablePath(x.Path).IsEqual(normalizedPath)))
                        {
                            errorPreventsInstallation = true;
                            error = Uebersetzung.TT("Bitte wählen Sie ein anderes Zielverzeichnis aus. Das aktuell ausgewählte Verzeichnis wird von einer anderen IxveNor Installation verwendet.");
                        }
                        // IsValidPath left error null for this path, so the only possible text
                        // here comes from the overlap check just above.
                        if (!string.IsNullOrEmpty(error)) { break; }
                    }

                    // Prüfe die Rechte auf das Verzeichnis.
                    Logger.LogInformation("Prüfe ob Schreibzugriff erlaubt ist.");
                    var rightsCheck = await FileSystemManager.CheckRightsAsync(comparablePath);
                    // Each failure kind gets its own message naming the path. The inner breaks
                    // only leave the switch; the test below ends the path loop.
                    switch (rightsCheck)
                    {
                        case FileSystemRightsError.DirectoryCreateNotPossible:
                            error = Uebersetzung.FormatTT("Das Verzeichnis '{0}' konnte nicht angelegt werden.", path.Path);
                            break;
                        case FileSystemRightsError.FileCreateNotPossible:
                            error = Uebersetzung.FormatTT("Das Erzeugen von Dateien ist im Zielverzeichnis '{0}' nicht möglich.", path.Path);
                            break;
                        case FileSystemRightsError.FileWriteNotPossible:
                            error = Uebersetzung.FormatTT("Das Schreiben in Dateien ist im Zielverzeichnis '{0}' nicht möglich.", path.Path);
                            break;
                        case FileSystemRightsError.FileReadNotPossible:
                            error = Uebersetzung.FormatTT("Das Lesen von Dateien ist im Zielverzeichnis '{0}' nicht möglich.", path.Path);
                            break;
                        case FileSystemRightsError.FileDeleteNotPossible:
                            error = Uebersetzung.FormatTT("Das Löschen von Dateien ist im Zielverzeichnis '{0}' nicht möglich.", path.Path);
                            break;
                        case FileSystemRightsError.Undefined:
                            error = Uebersetzung.FormatTT("Unbekannter Fehler beim Testen der Dateirechte in '{0}'.", path.Path);
                            break;
                        case FileSystemRightsError.None: break;
                    }

                    // Any rights problem stops all further paths, and the folder is not added to
                    // the creation list.
                    if (rightsCheck != FileSystemRightsError.None)
                    {
                        Logger.LogDebug("Ergebnis: {rightsCheck}", rightsCheck);
                        break;
                    }
                    // Nur bei der Installation des Hauptpfades soll auf Speicherplatz geprüft werden.
                    if (newInstallation
                      && path.IsMainPath)
                    {

                        // File information covers all setup files; CheckEnoughSpaceOnDisk filters
                        // it down to the packages being installed.
                        var setupInformations = RuntimeConfiguration.GetSetupConfiguration().FileInformations;
                        Logger.LogInformation("Prüfe ob auf {path} genügend Speicherplatz vorhanden ist", path.Path);
                        // Prüfe den verfügbaren Speicherplatz.
                        var spaceCheck = await CheckEnoughSpaceOnDisk(comparablePath, setupInformations);
                        switch (spaceCheck)
                        {
                            case FileSystemRightsError.NotEnoughSpace:
                                error = Uebersetzung.FormatTT("Es ist nicht genügend Speicherplatz für die Installation nach '{0}' vorhanden.", path.Path);
                                break;
                            case FileSystemRightsError.SpaceCouldNotBeDetermined:
                                error = Uebersetzung.FormatTT("Der verfügbare Speicherplatz in '{0}' konnte nicht ermittelt werden.", path.Path);
                                break;
                        }
                        if (spaceCheck != FileSystemRightsError.None)
                        {
                            Logger.LogError("Fehler bei der Speicherplatzprüfung: {spaceCheck}", spaceCheck);
                            break;
                        }
                    }

                    // Only a folder that passed every check and does not exist yet is queued for
                    // creation.
                    if (!FileSystemManager.PathExists(comparablePath))
                    {
                        createInstallationPaths.Add(path.Path);
                    }
                }

                // Updates run this after the loop whatever the loop found. It asks whether the
                // executing directory can hold a copy of the current installation.
                if (!newInstallation)
                {
                    // Prüfe den verfügbaren Speicherplatz
                    var updatePath = installationPaths
                        .Where(x => !singleInstanceInstallationPaths.Contains(x))
                        .FirstOrDefault(x => x.IsMainPath)
                        ?.Path;

                    var targetPath = RuntimeInformations.GetExecutingDirectory();
                    Logger.LogInformation("Prüfe ob auf {updatePath} genügend Speicherplatz vorhanden ist", updatePath);
                    // Prüfe den verfügbaren Speicherplatz. Without a main path outside the single
                    // package installations there is nothing to back up here.
                    var spaceCheck = updatePath == null ? FileSystemRightsError.None : await CheckEnoughBackupSpaceOnDisk(updatePath, targetPath);
                    switch (spaceCheck)
                    {
                        case FileSystemRightsError.NotEnoughSpace:
                            error = Uebersetzung.TT("Es ist nicht genügend Speicherplatz für die Sicherung der Installation vorhanden.");
                            break;
                        case FileSystemRightsError.SpaceCouldNotBeDetermined:
                            error = Uebersetzung.FormatTT("Der verfügbare Speicherplatz für eine Sicherung der Installation nach '{0}' konnte nicht ermittelt werden.", targetPath.NormalizedPath);
                            break;
                    }
                    // Nothing follows this block, so the error text alone carries the failure to
                    // the result.
                    if (spaceCheck != FileSystemRightsError.None)
                    {
                        Logger.LogError("Fehler bei der Speicherplatzprüfung: {spaceCheck}", spaceCheck);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Fehler bei der Prüfung der benötigten Installationspfade");
                // A message set before the exception is kept; the generic text is used only when
                // none exists yet. A FormatException from the size parsing in
                // CheckEnoughSpaceOnDisk ends up here.
                if (string.IsNullOrEmpty(error))
                {
                    error = "Allgemeiner Fehler bei der Prüfung der Installationspfade. Der genaue Fehler findet sich im Installationsprotokoll.";
                }
            }

            return (string.IsNullOrEmpty(error), errorPreventsInstallation, createInstallationPaths, error);
        }
        /// <summary>
        /// The space needed is the installation folder size minus its "Setup" subfolder, checked
        /// against the backup target. Example: 10000 in total with 2000 in "Setup" asks the target
        /// for 8000.
        /// </summary>
        private async Task<FileSystemRightsError> CheckEnoughBackupSpaceOnDisk(string updatePath, IComparablePath targetPath)
        {
            var spaceLength = await FileSystemManager.GetDirectorySize(updatePath);
            var backupSize = await FileSystemManager.GetDirectorySize(System.IO.Path.Combine(updatePath, "Setup"));
            spaceLength -= backupSize;
            return await FileSystemManager.CheckSpaceAsync(targetPath, spaceLength);
        }
        /// <summary>
        /// Each file linked to at least one product being installed is summed once, even if several
        /// of those products list it. The size is the number after the last underscore of its Hash.
        /// Example: "a_500" and "b_300" need 800. A non-numeric last segment makes long.Parse
        /// throw.
        /// </summary>
        private async Task<FileSystemRightsError> CheckEnoughSpaceOnDisk(IComparablePath comparablePath, List<CollectedFile> fileInfos)
        {
            var productNames = RuntimeConfiguration.GetAllPackagesToInstall().Select(x => x.Type);
            var maxSpaceLength = fileInfos
                .Where(x => x.ProductSettings.Any(y => productNames.Contains(y.Product)))
                .Sum(x => long.Parse(x.Hash.Split('_').Last()));

            return await FileSystemManager.CheckSpaceAsync(comparablePath, maxSpaceLength);
        }
        /// <summary>
        /// Runs four checks in a fixed order, and the first failure sets a translated message and
        /// returns false. Any exception, e.g. from GetFullPath on a malformed path, is reported
        /// with the full-path usage text.
        /// </summary>
        private bool IsValidPath(IInstallationPath path, out string error)
        {
            error = null;

            string uncUsage = Uebersetzung.DoppelpunktTT("Sie müssen einen vollständigen Pfad mit einem Laufwerksbuchstaben angeben, z.B.")
                + Environment.NewLine + Environment.NewLine + @"C:\Beispiel" + Environment.NewLine + Environment.NewLine + Uebersetzung.DoppelpunktTT("oder einen UNC-Pfad in der Form")
                + Environment.NewLine + Environment.NewLine + @"\\Server\Freigabe.";

            try
            {
                if (path.Path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) != -1)
                {
                    error = Uebersetzung.DoppelpunktTT("Ordnernamen dürfen keine der folgenden Zeichen enthalten") + (Environment.NewLine + Environment.NewLine + new string(System.IO.Path.GetInvalidPathChars()));

                    Logger.LogInformation("Der Pfad enthält ungültige Zeichen.");
                    return false;
                }

                // Up to 260 characters is accepted; 261 or more is rejected.
                if (path.Path.Length > 260)
                {
                    error = Uebersetzung.TT("Der Ordnername/Pfad ist zu lang.");
                    Logger.LogInformation("Der Pfad ist zu lang.");
                    return false;
                }

                // A path that is already absolute keeps its length in GetFullPath. A difference
                // above one means the input was relative or not fully qualified. Example:
                // "\Beispiel" (9 characters) becomes "C:\Beispiel" (11), a difference of 2, so it
                // is rejected even though IsPathRooted would accept it.
                if ((Math.Abs(System.IO.Path.GetFullPath(path.Path).Length - path.Path.Length) > 1))
                {
                    Logger.LogInformation("Der Pfad ist ungültig.");
                    error = uncUsage;
                    return false;
                }

                // Catches what the length comparison lets through, such as a relative path whose
                // expanded form differs by at most one character.
                if (!System.IO.Path.IsPathRooted(path.Path))
                {
                    error = uncUsage;
                    Logger.LogInformation("Der Pfad ist nicht absolut.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                error = uncUsage;
                Logger.LogError(ex, "Fehler bei der Pfadvalidierung");
                return false;
            }

            return true;
        }
    }
}
