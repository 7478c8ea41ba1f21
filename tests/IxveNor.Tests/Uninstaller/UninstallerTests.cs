/*
 * Installs programs into a SetupFolder, then drives the uninstaller's view models and managers
 * against the installations file that install wrote. The tests cover listing the recorded
 * installation, removing programs one at a time while a shared base program is kept until nothing
 * needs it, and how closing and the log file behave around a removal. The Uninstall helper builds
 * a process view model with a fresh UninstallLogger under Root\Log and requires that the run
 * succeeds. NewSuccessPage builds the success page only to read its texts.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxveNor.Setup.Manager.IO;
using IxveNor.Setup.Manager.Manager;
using IxveNor.Setup.Manager.Manager.Uninstall;
using IxveNor.Setup.Manager.Models.Runtime;
using IxveNor.Setup.Models;
using IxveNor.Setup.Uninstaller.Wpf.Models;
using IxveNor.Setup.Uninstaller.Wpf.ViewModels;
using IxveNor.Tests.Setup;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace IxveNor.Tests.Uninstaller
{
    public class UninstallerTests
    {
        [Fact]
        public async Task UninstallerListsTheInstallationThatTheInstallerRecorded()
        {
            using var folder = new SetupFolder();
            await folder.Install("Lohn");
            var page = new UninstallInstanceViewModel(NullLogger.Instance, folder.NewUninstallConfiguration(), folder.RuntimeInformations);

            // LoadInstallations reports true on success.
            Assert.True(await page.LoadInstallations());

            var entry = Assert.Single(page.Installations);
            Assert.Equal(folder.InstallPath, entry.InstallationPath);
            // Each package line is indented by three spaces and a dash, followed by the product
            // name and version.
            Assert.Contains("   - IxveNor Lohn 25.1.0.100", entry.PackageInformations);
            // The loading flag is cleared again once loading is done.
            Assert.False(page.IsLoadingInstallations);
        }

        [Fact]
        public async Task RemovalDeletesTheChosenProgramAndWhatOnlyItRequired()
        {
            using var folder = new SetupFolder();
            await folder.Install("Lohn", "Fibu");
            var configuration = folder.NewUninstallConfiguration();
            // Installations must be loaded from the database before GetInstallations is read;
            // Single requires exactly one.
            await configuration.LoadInstallationsFromUninstallerDatabase();
            configuration.SetInstallationToUninstall(configuration.GetInstallations().Single());
            var programs = new UninstallProgramViewModel(new RecordingAppManager(), NullLogger.Instance, folder.RuntimeInformations, configuration, new RuntimeVariablesManager());
            // Removing "\r" lets the line break compare the same whatever line ending the view
            // model uses.
            Assert.Equal(folder.InstallPath + "\nServer + Arbeitsplatzinstallation", programs.UninstallPath.Replace("\r", ""));

            await Uninstall(folder, configuration, "Lohn");
            Assert.False(File.Exists(Path.Combine(folder.InstallPath, "Lohn.txt")));
            // Basis.txt stays because Fibu is still installed.
            Assert.True(File.Exists(Path.Combine(folder.InstallPath, "Basis.txt")));
            // With one program removed, the text uses the singular "wurde".
            Assert.Equal("Es wurde IxveNor Lohn deinstalliert.", NewSuccessPage(folder, configuration).UninstalledProgramsText);

            await Uninstall(folder, configuration, "Fibu");
            // Removing Fibu also removes Basis, which no remaining program needs, and the text
            // switches to the plural with both names.
            Assert.False(File.Exists(Path.Combine(folder.InstallPath, "Basis.txt")));
            Assert.Equal("Es wurden IxveNor Basis, IxveNor Finanzbuchhaltung deinstalliert.", NewSuccessPage(folder, configuration).UninstalledProgramsText);
            await configuration.LoadInstallationsFromUninstallerDatabase();
            // Reloading shows the installation entry gone once every program is removed.
            Assert.Empty(configuration.GetInstallations());
        }

        [Fact]
        public async Task RemovalBlocksClosingWhileItRunsAndMovesTheLogIntoTheInstallation()
        {
            using var folder = new SetupFolder();
            await folder.Install("Lohn");
            var configuration = folder.NewUninstallConfiguration();
            await configuration.LoadInstallationsFromUninstallerDatabase();
            configuration.SetInstallationToUninstall(configuration.GetInstallations().Single());
            var app = new RecordingAppManager();

            var process = await Uninstall(folder, configuration, "Lohn", app);

            Assert.Equal(2, process.MaxProgressValue);
            // Closing is blocked when removal starts and allowed again when it ends, in exactly
            // that order.
            Assert.Equal(new[] { false, true }, app.CanCloseAppCalls);
            // After the run, the success page's log path points to a folder holding exactly one
            // Uninstall_*.log.
            Assert.Single(Directory.GetFiles(NewSuccessPage(folder, configuration).LogFilePath, "Uninstall_*.log"));
            // A fresh configuration with no installation chosen has no log path.
            Assert.Null(NewSuccessPage(folder, folder.NewUninstallConfiguration()).LogFilePath);
        }

        private static async Task<UninstallProcessViewModel> Uninstall(SetupFolder folder, UninstallRuntimeConfiguration configuration, string program, RecordingAppManager app = null)
        {
            configuration.SetSelectedProgramIds(new[] { program });
            var logger = new UninstallLogger(new ComparablePath(Path.Combine(folder.Root, "Log")));
            // The same logger fills both logger parameters; a RecordingAppManager is created when
            // the caller passes none.
            var process = new UninstallProcessViewModel(logger, logger, configuration, null, new UninstallationManager(configuration, logger, new BackupManager(), new FunctionsManager(new RuntimeVariablesManager(), NullLogger.Instance)), new BackupManager(), new FileSystemManager(), app ?? new RecordingAppManager());

            Assert.True(await process.StartUninstallation());
            return process;
        }

        private static UninstallSuccessViewModel NewSuccessPage(SetupFolder folder, UninstallRuntimeConfiguration configuration)
        {
            // Only the configuration and RuntimeInformations are needed for the texts and the log
            // path these tests read.
            return new UninstallSuccessViewModel(NullLogger.Instance, configuration, null, null, null, folder.RuntimeInformations, null);
        }
    }
}
