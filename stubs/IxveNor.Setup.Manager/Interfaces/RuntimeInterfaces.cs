// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System;
using System.Collections.Generic;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;

namespace IxveNor.Setup.Manager.Interfaces.Runtime
{
    public interface IRuntimeInformations
    {
        /// <summary>The culture name of the current language, e.g. de-DE.</summary>
        string GetLocalizationName();

        IComparablePath GetExecutingDirectory();
    }

    /// <summary>What the installer and the uninstaller both know during a run.</summary>
    public interface IRuntimeConfiguration
    {
        InstallerSetup GetSetupConfiguration();

        Icons GetIcons();

        /// <summary>The installation being worked on; null for a new installation.</summary>
        InstallationInformation GetInstallationInformation();

        IEnumerable<InstallationInformation> GetInstallations();

        IEnumerable<Variable> GetSetupVariables();

        void SetSelectedProgramIds(IEnumerable<string> ids);

        string InstallationsFile { get; }

        /// <summary>Writes the installation into the installations file; one with no installed package is taken out.</summary>
        void SaveInstallation(InstallationInformation installation);
    }

    /// <summary>The protocol shown to the user, beside the full log file.</summary>
    public interface IUserProtocollLogger
    {
        void SetAddProtocoll(Action<Func<string>> add);

        IEnumerable<Func<string>> GetUserProtocoll();

        ComparablePath GetProtocollPath();

        void LogProtocoll(Func<string> text, bool success);
    }
}
