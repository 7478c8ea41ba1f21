// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.XML;
using IxveNor.Setup.Models.XML.Functions;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Manager.Manager
{
    /// <summary>
    /// Runs the setup's functions. The one that this stand-in knows is GetUrlFromExePath: the URL of a
    /// web program is the URL= line of the internet shortcut "&lt;exe&gt;.url" beside its exe. Any other
    /// function gives an empty value.
    /// </summary>
    public class FunctionsManager : IFunctionsManager
    {
        private IRuntimeVariablesManager RuntimeVariablesManager { get; }

        private ILogger Logger { get; }

        public FunctionsManager(IRuntimeVariablesManager runtimeVariablesManager, ILogger logger)
        {
            RuntimeVariablesManager = runtimeVariablesManager;
            Logger = logger;
        }

        public string DetermineInstallPath(ComparablePath url, IEnumerable<Variable> variables)
        {
            return new ComparablePath(RuntimeVariablesManager.GetValue(url.Path, variables)).NormalizedPath;
        }

        public string ExecuteFunctionAndReturnValue(SetupFunction function, List<Variable> variables)
        {
            if (!(function is GetUrlFromExePath getUrl))
                return string.Empty;

            var shortcut = new ComparablePath(RuntimeVariablesManager.GetValue(getUrl.ExeFilePath ?? string.Empty, variables) + ".url").NormalizedPath;
            if (!File.Exists(shortcut))
                return string.Empty;

            return File.ReadAllLines(shortcut).Where(line => line.StartsWith("URL=")).Select(line => line.Substring(4)).FirstOrDefault() ?? string.Empty;
        }

        public void ExecuteFunctions(IEnumerable<SetupFunction> functions, List<Variable> variables)
        {
            foreach (var function in functions)
                Logger.LogInformation("Funktion {name} ausgeführt: {value}", function.Name, ExecuteFunctionAndReturnValue(function, variables));
        }
    }
}
