// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System.Threading.Tasks;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Models.Interfaces;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Manager.Manager
{
    /// <summary>The SQL Server setup is not rebuilt: nothing was tried, so nothing succeeded.</summary>
    public class SqlServerManager : ISqlServerManager
    {
        public bool WasTryedToInstall()
        {
            return false;
        }

        public IComparablePath GetProtocollPath()
        {
            return null;
        }

        public bool GetInstallationSucceded()
        {
            return false;
        }

        public bool GetHasHint()
        {
            return false;
        }
    }

    /// <summary>Old installations of the earlier product line are not rebuilt, so none is removed.</summary>
    public class LegacyManager : ILegacyManager
    {
        private ILogger Logger { get; }

        public LegacyManager(ILogger logger)
        {
            Logger = logger;
        }

        public Task<bool> RemoveOldCobraInstallation(IComparablePath installPath)
        {
            Logger.LogWarning("Alte Installationen in {path} werden von diesem Setup nicht entfernt.", installPath);
            return Task.FromResult(false);
        }
    }
}
