// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System;
using System.Globalization;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Manager.Models.Runtime
{
    public class RuntimeInformations : IRuntimeInformations
    {
        /// <summary>The folder of the program, where the setup file and its folders lie.</summary>
        public string ExecutingDirectory { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

        public string GetLocalizationName()
        {
            return CultureInfo.CurrentUICulture.Name;
        }

        public IComparablePath GetExecutingDirectory()
        {
            return new ComparablePath(ExecutingDirectory);
        }
    }
}
