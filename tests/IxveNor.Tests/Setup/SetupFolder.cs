/*
 * Builds a throwaway copy of the sample setup under a unique temporary folder, so each test gets
 * its own setup files, installations file and install path. The constructor copies every file of
 * the SetupSample folder beside the test binaries into Root\Setup, points RuntimeInformations at
 * that copy and creates one Configuration from it. Install then drives that shared Configuration
 * through an InstallationManager, which writes the installations file the uninstaller tests later
 * read. RecordingAppManager stands in for the application and keeps every navigation and
 * CanCloseApp call in order for assertions. Dispose removes all of Root.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Manager;
using IxveNor.Setup.Manager.Manager.Installation;
using IxveNor.Setup.Manager.Models.Runtime;
using IxveNor.Setup.Models;
using IxveNor.Setup.Wpf.Models;
using Microsoft.Extensions.Logging.Abstractions;

namespace IxveNor.Tests.Setup
{
    /// <summary>
    /// A copy of the sample setup in a folder of its own, with its own installations file and
    /// installation path, joined as the installer's App joins the engine.
    /// </summary>
    internal sealed class SetupFolder : IDisposable
    {
        public SetupFolder()
        {
            // The German UI culture makes translated texts come out in German, which is what the
            // tests compare against; it stays set on the thread after Dispose.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
            var sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SetupSample");
            foreach (var file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                // Substring(sample.Length + 1) drops the sample folder and its separator, so
                // sample\Sub\a.txt becomes Root\Setup\Sub\a.txt.
                var target = Path.Combine(Root, "Setup", file.Substring(sample.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // File.Copy without overwrite throws if the target exists; the fresh Guid root
                // keeps the target folder empty.
                File.Copy(file, target);
            }

            // The setup reads its files from ExecutingDirectory, so this points it at the private
            // copy.
            RuntimeInformations = new RuntimeInformations { ExecutingDirectory = Path.Combine(Root, "Setup") };
            Configuration = NewSetupConfiguration();
        }

        /// <summary>
        /// The property initializer runs before the constructor body, so Root is already set when
        /// the copy starts; the Guid in "N" form gives each instance its own folder.
        /// </summary>
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "IxveNorTests", Guid.NewGuid().ToString("N"));

        public string InstallPath => Path.Combine(Root, "Programme");

        public string InstallationsFile => Path.Combine(Root, "Installations.xml");

        public RuntimeInformations RuntimeInformations { get; }

        public SetupRuntimeConfiguration Configuration { get; }

        /// <summary>
        /// A new logger is built on every access, always over Root\Log, the same folder the
        /// uninstaller tests log to.
        /// </summary>
        public InstallerLogger Logger => new InstallerLogger(new ComparablePath(Path.Combine(Root, "Log")));

        /// <summary>The configuration of a new run of the setup, started without parameters.</summary>
        public SetupRuntimeConfiguration NewSetupConfiguration()
        {
            return new SetupRuntimeConfiguration(RuntimeInformations) { InstallationsFile = InstallationsFile, CommandLineArguments = new string[0] };
        }

        public UninstallRuntimeConfiguration NewUninstallConfiguration()
        {
            // It uses the same InstallationsFile as the setup configuration, so the uninstaller
            // finds what Install recorded.
            return new UninstallRuntimeConfiguration(RuntimeInformations) { InstallationsFile = InstallationsFile };
        }

        /// <summary>Installs the programs as a new installation, with the steps that install and record it.</summary>
        public async Task Install(params string[] programIds)
        {
            Configuration.SetUpdateInstallation(null, true);
            // Single throws unless the options hold exactly one main path.
            Configuration.GetInstallationOptions().InstallationsPath.Single(x => x.IsMainPath).Path = InstallPath;
            Configuration.SetSelectedProgramIds(programIds);
            var manager = new InstallationManager(Configuration, RuntimeInformations, Logger, new BackupManager(), new FunctionsManager(new RuntimeVariablesManager(), NullLogger.Instance), NullLogger.Instance);
            // The three steps run in this order: products are installed first, then finished, then
            // the uninstall record is created.
            await manager.InstallProducts(null);
            await manager.FinishInstallation();
            await manager.CreateUninstall();
        }

        public void Dispose()
        {
            // The recursive delete removes the copied setup, the installation, the log and the
            // installations file together.
            Directory.Delete(Root, true);
        }
    }

    /// <summary>Records what the view models ask the application for.</summary>
    internal sealed class RecordingAppManager : IxveNor.Setup.Wpf.Manager.IAppManager, IxveNor.Uninstaller.Wpf.Manager.IAppManager
    {
        /// <summary>
        /// NavigateToPreviousView reads this, so it throws a NullReferenceException if
        /// SetPreviousView was never called.
        /// </summary>
        private BaseViewModel previousView;

        public List<Type> Navigations { get; } = new List<Type>();

        public List<bool> CanCloseAppCalls { get; } = new List<bool>();

        public void NavigateTo<T>() where T : BaseViewModel => Navigations.Add(typeof(T));

        public void NavigateToPreviousView() => Navigations.Add(previousView.GetType());

        public void SetPreviousView(BaseViewModel previuosViewModel) => previousView = previuosViewModel;

        /// <summary>
        /// Shutdown does nothing, so a view model that asks for it leaves the test running.
        /// </summary>
        public void Shutdown()
        {
        }

        public void CanCloseApp(bool canCloseApp) => CanCloseAppCalls.Add(canCloseApp);
    }
}
