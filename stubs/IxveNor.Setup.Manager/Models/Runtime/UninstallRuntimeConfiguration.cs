// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;

namespace IxveNor.Setup.Manager.Models.Runtime
{
    public class UninstallRuntimeConfiguration : RuntimeConfiguration, IUninstallRuntimeConfiguration
    {
        private bool wasCanceledByUser;

        public UninstallRuntimeConfiguration(IRuntimeInformations runtimeInformations)
            : base(runtimeInformations)
        {
        }

        public async Task LoadInstallationsFromUninstallerDatabase()
        {
            Installations = await Task.Run(ReadInstallations);
        }

        public Task ValidateInstallationsFromUninstallerDatabase()
        {
            Installations = Installations.Where(x => Directory.Exists(x.Installationspath.NormalizedPath)).ToList();
            return Task.CompletedTask;
        }

        /// <summary>The copy of the setup file in the installation; the uninstaller's own when it is gone.</summary>
        public InstallerSetup GetInstallerSetup(string instanceNumber)
        {
            var setupFile = Installations.FirstOrDefault(x => x.InstanceNumber == instanceNumber)?.SetupFile;
            return File.Exists(setupFile) ? ReadSetup(setupFile) : GetSetupConfiguration();
        }

        public void SetInstallationToUninstall(InstallationInformation installation)
        {
            SelectedInstallation = installation;
            SelectedProgramIds = new List<string>();
        }

        /// <summary>The chosen packages and those that they require which no package left installed requires.</summary>
        public IEnumerable<PackageSettings> GetAllPackagesToUninstall()
        {
            var packages = GetInstallerSetup(SelectedInstallation?.InstanceNumber).Packages;
            var installed = SelectedInstallation?.Packages.Where(x => x.IsInstalled).Select(x => x.Id).ToList() ?? new List<string>();
            var removed = SelectedProgramIds.ToList();
            bool IsStillRequired(string type) => packages.Any(x => installed.Contains(x.Type) && !removed.Contains(x.Type) && x.Configuration.Requires.Contains(type));

            List<string> newlyRemoved;
            do
            {
                newlyRemoved = packages.Where(x => removed.Contains(x.Type)).SelectMany(x => x.Configuration.Requires)
                    .Where(x => !removed.Contains(x) && !IsStillRequired(x)).Distinct().ToList();
                removed.AddRange(newlyRemoved);
            }
            while (newlyRemoved.Any());

            return packages.Where(x => removed.Contains(x.Type)).ToList();
        }

        /// <summary>A new choice of programs starts a new removal, which no cancel has stopped yet.</summary>
        public override void SetSelectedProgramIds(IEnumerable<string> ids)
        {
            base.SetSelectedProgramIds(ids);
            wasCanceledByUser = false;
        }

        public void SetUninstallationWasCanceledByUser()
        {
            wasCanceledByUser = true;
        }

        public bool UninstallationWasCanceledByUser()
        {
            return wasCanceledByUser;
        }
    }
}
