/*
 * Drives the setup wizard's WPF view models against a SetupRuntimeConfiguration that SetupFolder
 * provides. RecordingAppManager collects the page types navigated to, and the tests assert them
 * through Navigations. All pages of a test share one configuration, so a selected installation,
 * the cached installation options or a cancel flag set by one step is what the next step sees.
 */
using System.IO;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using IxveNor.Setup.Manager.IO;
using IxveNor.Setup.Manager.Manager;
using IxveNor.Setup.Manager.Manager.Installation;
using IxveNor.Setup.Manager.Models.Runtime;
using IxveNor.Setup.Wpf.ViewModels.Pages;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace IxveNor.Tests.Setup
{
    public class InstallerTests
    {
        [Fact]
        public async Task StartPageLoadsTheRecordedInstallationsAndTheSelectorOffersThemForUpdate()
        {
            using var folder = new SetupFolder();
            await folder.Install("Lohn");
            var configuration = folder.NewSetupConfiguration();
            var app = new RecordingAppManager();

            // The selector is given the same configuration the start page has just loaded, and the
            // installation made by folder.Install("Lohn") is expected as its only entry.
            Assert.True(await new StartPageViewModel(NullLogger.Instance, configuration).LoadInstallations());
            var selector = new InstallationSelectorViewModel(app, NullLogger.Instance, configuration, folder.RuntimeInformations);
            await selector.FillInstallationsList();

            var entry = Assert.Single(selector.Installations);
            Assert.Equal(folder.InstallPath, entry.InstallationPath);
            Assert.Contains("   - IxveNor Lohn 25.1.0.100", entry.PackageInformations);
            // Choosing an entry is expected to select that very installation object (Assert.Same)
            // and to move on to the program selector.
            entry.SelectCommand.Execute(null);
            Assert.Same(configuration.GetInstallations().Single(), configuration.GetInstallationInformation());
            Assert.Equal(typeof(ProgramSelectorViewModel), app.Navigations.Last());

            // Starting a new installation is expected to clear the selection and to go to the
            // setup type page instead.
            selector.NewInstallationCommand.Execute(null);
            Assert.Null(configuration.GetInstallationInformation());
            Assert.Equal(typeof(SetupTypeViewModel), app.Navigations.Last());
        }

        [Fact]
        public void SetupTypeChoiceSetsServerAndWorkplaceFlags()
        {
            using var folder = new SetupFolder();
            var app = new RecordingAppManager();
            var setupType = new SetupTypeViewModel(folder.Configuration, app, NullLogger.Instance);

            // The last offered setup type is expected to be the workplace one: not a server
            // installation and a workplace installation.
            setupType.AvailableSetupTypes.Last().SelectSetupTypeCommand.Execute(null);

            var options = folder.Configuration.GetInstallationOptions();
            Assert.False(options.IsServerInstallation);
            Assert.True(options.IsWorkplaceInstallation);
            Assert.Equal(typeof(ProgramSelectorViewModel), app.Navigations.Single());
        }

        [Fact]
        public async Task ProgramSelectorTitleButtonAndWayBackFollowTheChosenInstallation()
        {
            using var folder = new SetupFolder();
            var app = new RecordingAppManager();
            var configuration = folder.Configuration;
            // The local function captures the variable configuration, not its value, so after the
            // reassignment below every new selector uses the configuration that holds the
            // installation.
            ProgramSelectorViewModel NewSelector() => new ProgramSelectorViewModel(app, NullLogger.Instance, configuration, folder.RuntimeInformations, new RuntimeVariablesManager(), null, null);

            var selector = NewSelector();
            // With no installation selected, the page offers a fresh install, cannot proceed yet,
            // and leads back to the setup type page.
            Assert.Equal("Willkommen zum IxveNor Setup-Assistenten", selector.Titel);
            Assert.Equal("Installieren", selector.InstallationButtonText);
            Assert.False(selector.CanGoToInstallation);
            selector.GoBackToInstallations.Execute(null);
            Assert.Equal(typeof(SetupTypeViewModel), app.Navigations.Last());

            await folder.Install("Lohn");
            configuration = folder.NewSetupConfiguration();
            await configuration.LoadInstallations();
            // The configuration's SetUpdateInstallation clears the selected program ids, and with
            // resetOptions true also the cached options.
            configuration.SetUpdateInstallation(configuration.GetInstallations().Single(), true);
            selector = NewSelector();
            // With an installation selected, the title and button switch to repair. Going back is
            // expected to return to the installation selector and to drop the selection.
            Assert.Equal("Reparatur bestehender Installation (Version 25.1.0)", selector.Titel);
            Assert.Equal("Reparieren", selector.InstallationButtonText);
            selector.GoBackToInstallations.Execute(null);
            Assert.Equal(typeof(InstallationSelectorViewModel), app.Navigations.Last());
            Assert.Null(configuration.GetInstallationInformation());
        }

        [Fact]
        public async Task ChosenPathGoesIntoTheOptionsAndThePathCheckCreatesTheMissingFolder()
        {
            using var folder = new SetupFolder();
            var app = new RecordingAppManager();
            var options = new InstallationOptionsViewModel(app, NullLogger.Instance, folder.Configuration, null, folder.RuntimeInformations);
            options.LoadSettings();
            // Assert.Single returns the one changeable path, so the test can set its Path in the
            // same expression.
            Assert.Single(options.ChangeableInstallationsPath).Path = folder.InstallPath;
            options.GoToNextInstallationStep.Execute(null);

            var check = new CheckInstallationPathsViewModel(app, NullLogger.Instance, folder.Configuration, new FileSystemManager(), folder.RuntimeInformations, null);
            // The path is taken from the configuration's options, which the options page has
            // filled when moving on to ExecuteCheckViewModel.
            var (noError, errorPreventsInstallation, createPaths, error) = await check.CheckInstallationPaths();

            Assert.Equal(typeof(ExecuteCheckViewModel), app.Navigations.Single());
            Assert.True(noError, error);
            Assert.False(errorPreventsInstallation);
            // Handing the createPaths result on is expected to create the missing folder.
            Assert.True((await check.CreateInstallationPaths(createPaths)).Success);
            Assert.True(Directory.Exists(folder.InstallPath));
        }

        [Fact]
        public async Task PathCheckRefusesRelativePathsAndThePathOfAnotherInstallationButNotItsOwnSinglePackagePath()
        {
            using var folder = new SetupFolder();
            await folder.Install("Lohn");
            var configuration = folder.NewSetupConfiguration();
            await configuration.LoadInstallations();
            // The configuration caches its options through ??=, so this path object is the one the
            // check reads each time, and changing its Path between calls changes what is checked.
            var mainPath = configuration.GetInstallationOptions().InstallationsPath.Single();
            var check = new CheckInstallationPathsViewModel(null, NullLogger.Instance, configuration, new FileSystemManager(), folder.RuntimeInformations, null);

            // A relative path is expected to be refused with a message that does not block the
            // installation.
            mainPath.Path = "Programme";
            var relative = await check.CheckInstallationPaths();
            // The main path of the existing installation is expected to be refused with an error
            // that prevents the installation.
            mainPath.Path = folder.InstallPath;
            var taken = await check.CheckInstallationPaths();
            // Once the installation is single-instance and the path carries ProductName "Lohn", a
            // path under Root\Lohn is expected to pass.
            configuration.GetInstallations().Single().IsSingleInstanceInstallation = true;
            ((InstallationPath)mainPath).ProductName = "Lohn";
            mainPath.Path = Path.Combine(folder.Root, "Lohn");
            var ownSinglePackagePath = await check.CheckInstallationPaths();

            Assert.False(relative.NoErrorFound);
            Assert.False(relative.ErrorPreventsInstallation);
            Assert.StartsWith("Sie müssen einen vollständigen Pfad", relative.Error);
            Assert.False(taken.NoErrorFound);
            Assert.True(taken.ErrorPreventsInstallation);
            Assert.True(ownSinglePackagePath.NoErrorFound, ownSinglePackagePath.Error);
        }

        [Theory]
        [InlineData("Kurz1!", "Kurz1!", "Das eingegebene Passwort ist zu kurz.")]
        [InlineData("nurkleinbuchstaben", "nurkleinbuchstaben", "Das eingegebene Passwort ist nicht komplex genug.")]
        [InlineData("Passwort-2026", "Passwort-2027", "Die eingegebenen Passwörter stimmen nicht überein.")]
        public void SqlPasswordPageNamesWhatIsWrong(string password, string repeat, string error)
        {
            using var folder = new SetupFolder();
            var app = new RecordingAppManager();
            var page = new ChangeSqlPasswordViewModel(app, NullLogger.Instance, folder.Configuration, new ExternProgramsManager(folder.Configuration, folder.RuntimeInformations, NullLogger.Instance))
            {
                Password = ToSecureString(password),
                PasswordRepeat = ToSecureString(repeat),
            };

            // The three cases are: too short, not complex enough, and not matching the repeat.
            // Each is expected to set its own PasswordErrorText and to leave the page without
            // navigating.
            page.GoToNextStep.Execute(null);

            Assert.Equal(error, page.PasswordErrorText);
            Assert.Empty(app.Navigations);
        }

        [Fact]
        public void SqlPasswordPageKeepsAValidPasswordAndGoesOn()
        {
            using var folder = new SetupFolder();
            var app = new RecordingAppManager();
            var page = new ChangeSqlPasswordViewModel(app, NullLogger.Instance, folder.Configuration, new ExternProgramsManager(folder.Configuration, folder.RuntimeInformations, NullLogger.Instance))
            {
                Password = ToSecureString("Passwort-2026"),
                PasswordRepeat = ToSecureString("Passwort-2026"),
            };

            page.GoToNextStep.Execute(null);

            // A valid password is expected to reach the installation options as plain text and to
            // move on to the open-process check.
            Assert.Equal("Passwort-2026", folder.Configuration.GetInstallationOptions().SqlPassword);
            Assert.Equal(typeof(CheckOpenProcessesViewModel), app.Navigations.Single());
        }

        [Theory]
        [InlineData(true, "Die Installation wurde manuell abgebrochen")]
        [InlineData(false, "Die Installation wurde wegen eines Fehlers abgebrochen")]
        public void CancelledPageTellsACancelOfTheUserFromAnError(bool byUser, string subTitle)
        {
            using var folder = new SetupFolder();
            // The cancel flag is set before the page is built, and the page's subtitle is read
            // straight after construction.
            folder.Configuration.SetInstallationWasCanceled(byUser);

            var page = new InstallationCanceledViewModel(null, NullLogger.Instance, folder.Configuration, null, null, null);

            Assert.True(folder.Configuration.InstallationWasCanceled());
            Assert.Equal(subTitle, page.AbbruchSubTitle);
        }

        private static SecureString ToSecureString(string text)
        {
            // Each character is appended in order. The SecureString is not made read-only, and an
            // empty text gives an empty one.
            var secure = new SecureString();
            foreach (var character in text)
                secure.AppendChar(character);
            return secure;
        }
    }
}
