// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;

namespace IxveNor.Setup.Manager.Models.Runtime
{
    public class SetupRuntimeConfiguration : RuntimeConfiguration, ISetupRuntimeConfiguration
    {
        private InstallationOptions installationOptions;
        private Startparameter startparameter;
        private bool wasCanceled;
        private bool wasCanceledByUser;

        public SetupRuntimeConfiguration(IRuntimeInformations runtimeInformations)
            : base(runtimeInformations)
        {
        }

        public string[] CommandLineArguments { get; set; } = Environment.GetCommandLineArgs();

        public async Task<bool> LoadInstallations()
        {
            try
            {
                var setupVersion = GetSetupConfiguration().Version;
                Installations = await Task.Run(ReadInstallations);
                foreach (var installation in Installations)
                    installation.WouldBeDowngrade = installation.Version > setupVersion;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void SetUpdateInstallation(InstallationInformation installation, bool resetOptions)
        {
            SelectedInstallation = installation;
            SelectedProgramIds = new List<string>();
            if (resetOptions)
                installationOptions = null;
        }

        public IInstallationOptions GetInstallationOptions()
        {
            var setup = GetSetupConfiguration();
            return installationOptions ??= new InstallationOptions(
                SelectedInstallation?.InstallationspathAsString ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), setup.CompanyName ?? "IxveNor"),
                SelectedInstallation,
                setup.DatabaseSettings?.StandardPassword);
        }

        public override IEnumerable<Variable> GetSetupVariables()
        {
            var installPath = GetInstallationOptions().InstallationsPath.First(x => x.IsMainPath).Path;
            return base.GetSetupVariables().Concat(new[] { new Variable { Name = "InstallPath", Result = installPath } }).ToList();
        }

        public IEnumerable<PackageInfo> GetSinglePackageInstallations()
        {
            return Installations.Where(x => x.IsSingleInstanceInstallation).SelectMany(x => x.Packages);
        }

        public IEnumerable<PackageSettings> GetSelectedPackageSettings()
        {
            return GetSetupConfiguration().Packages.Where(x => SelectedProgramIds.Contains(x.Type)).ToList();
        }

        public IEnumerable<PackageSettings> GetAllPackagesToInstall()
        {
            var packages = new List<PackageSettings>();

            void Add(string type)
            {
                var package = GetSetupConfiguration().Packages.FirstOrDefault(x => x.Type == type);
                if (package == null || packages.Contains(package))
                    return;
                packages.Add(package);
                package.Configuration.Requires.ForEach(Add);
            }

            SelectedProgramIds.ForEach(Add);
            return packages;
        }

        public IEnumerable<ExternProduct> GetSelectedExternProducts()
        {
            return GetSetupConfiguration().ExternProducts.Where(x => SelectedProgramIds.Contains(x.Name)).ToList();
        }

        /// <summary>Read from the command line once, at the first call.</summary>
        public Startparameter GetStartparameter()
        {
            if (startparameter != null)
                return startparameter;

            var arguments = CommandLineArguments.ToList();
            var installPathIndex = arguments.FindIndex(x => string.Equals(x, "/installpath", StringComparison.OrdinalIgnoreCase));
            return startparameter = new Startparameter
            {
                NoBackup = arguments.Contains("/nobackup", StringComparer.OrdinalIgnoreCase),
                AutomaticInstallWithIniFile = arguments.Contains("/ini", StringComparer.OrdinalIgnoreCase),
                AutomaticInstallationInstallPath = installPathIndex >= 0 && installPathIndex + 1 < arguments.Count ? arguments[installPathIndex + 1] : null,
            };
        }

        public bool InstallationWasCanceled()
        {
            return wasCanceled;
        }

        public bool InstallationWasCanceledByUser()
        {
            return wasCanceledByUser;
        }

        public void SetInstallationWasCanceled(bool byUser)
        {
            wasCanceled = true;
            wasCanceledByUser = byUser;
        }
    }
}
