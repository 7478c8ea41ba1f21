// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models.Setup;

namespace IxveNor.Setup.Manager.Manager
{
    /// <summary>Finds the running programs among the setup's ProcessesToClose.</summary>
    public class OpenProcessesManager : IOpenProcessesManager
    {
        private IRuntimeConfiguration RuntimeConfiguration { get; }

        public OpenProcessesManager(IRuntimeConfiguration runtimeConfiguration)
        {
            RuntimeConfiguration = runtimeConfiguration;
        }

        public Task<IEnumerable<OpenProcess>> GetOpenProcesses()
        {
            return Task.Run(() => (IEnumerable<OpenProcess>)RuntimeConfiguration.GetSetupConfiguration().ProcessesToClose
                .Where(x => Process.GetProcessesByName(x.Name).Any())
                .ToList());
        }
    }
}
