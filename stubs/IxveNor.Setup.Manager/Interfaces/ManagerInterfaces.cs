// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;
using IxveNor.Setup.Models.XML.Functions;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    public interface IFileSystemManager
    {
        bool PathExists(IComparablePath path);

        bool FileExists(IComparablePath path);

        Task<string> ReadFile(IComparablePath file);

        Task<bool> DirectoryCreateAsync(IComparablePath directory);

        IComparablePath DirectoryRoot(IComparablePath path);

        /// <summary>Tries to create, write, read and delete a file in the directory.</summary>
        Task<FileSystemRightsError> CheckRightsAsync(IComparablePath directory);

        Task<FileSystemRightsError> CheckSpaceAsync(IComparablePath directory, long bytes);

        Task<long> GetDirectorySize(string path);

        IComparablePath GetSpecialFolderPath(Environment.SpecialFolder folder);
    }

    public interface IOpenProcessesManager
    {
        /// <summary>The programs of the setup that run now and must be closed.</summary>
        Task<IEnumerable<OpenProcess>> GetOpenProcesses();
    }

    public interface IBackupManager
    {
        /// <summary>Notes a file before the setup writes or deletes it; keepCopy saves what it holds now.</summary>
        void SaveBeforeChange(string file, bool keepCopy);

        /// <summary>Notes a file or folder that could not be deleted, to try again at the end.</summary>
        void AddSkipped(string path);

        /// <summary>Puts back what the installation replaced and removes what it added.</summary>
        Task RestoreStateBeforeInstallation();

        /// <summary>Deletes again what could not be deleted before; true when nothing is left.</summary>
        Task<bool> TryDeleteSkippedFilesAndDirectories();
    }

    public interface IRuntimeVariablesManager
    {
        /// <summary>Empty conditions are met; one that names an unknown variable gives resultIfUnknown.</summary>
        bool ConditionMet(string condition, IEnumerable<Variable> variables, bool resultIfUnknown = true);

        /// <summary>The text with each "[Name]" replaced by the variable's Result.</summary>
        string GetValue(string text, IEnumerable<Variable> variables);
    }

    public interface IFunctionsManager
    {
        string DetermineInstallPath(ComparablePath url, IEnumerable<Variable> variables);

        string ExecuteFunctionAndReturnValue(SetupFunction function, List<Variable> variables);

        /// <summary>Runs the functions one after another.</summary>
        void ExecuteFunctions(IEnumerable<SetupFunction> functions, List<Variable> variables);
    }

    public interface ISqlServerManager
    {
        bool WasTryedToInstall();

        IComparablePath GetProtocollPath();

        bool GetInstallationSucceded();

        bool GetHasHint();
    }

    public interface ILegacyManager
    {
        Task<bool> RemoveOldCobraInstallation(IComparablePath installPath);
    }

    public interface IInstallationLiteDbManager
    {
        IEnumerable<SlideShowElement> GetSlideShowElements(CultureInfo culture, string languageKey);
    }
}
