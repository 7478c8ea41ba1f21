// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading.Tasks;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Translation.Text;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Manager.Manager.Installation
{
    public class ExternProgramsManager : IExternProgramsManager
    {
        /// <summary>The answers of a password check, named as the Windows password policy names them.</summary>
        public enum NET_API_STATUS
        {
            NERR_Success,
            NERR_BadPassword,
            NERR_PasswordTooShort,
            NERR_PasswordTooLong,
            NERR_PasswordNotComplexEnough,
        }

        private IRuntimeConfiguration RuntimeConfiguration { get; }
        private IRuntimeInformations RuntimeInformations { get; }
        private ILogger Logger { get; }

        public ExternProgramsManager(IRuntimeConfiguration runtimeConfiguration, IRuntimeInformations runtimeInformations, ILogger logger)
        {
            RuntimeConfiguration = runtimeConfiguration;
            RuntimeInformations = runtimeInformations;
            Logger = logger;
        }

        public NET_API_STATUS ValidatePassword(SecureString password)
        {
            return Validate(password == null ? null : new NetworkCredential(string.Empty, password).Password);
        }

        public Task<bool> MetPasswordPolicy(NET_API_STATUS status)
        {
            return Task.FromResult(status == NET_API_STATUS.NERR_Success);
        }

        public Task<bool> SqlPasswordMetRequirments(string password)
        {
            return Task.FromResult(Validate(password) == NET_API_STATUS.NERR_Success);
        }

        /// <summary>The rules of a SQL Server password: 8 to 128 characters from at least three of upper case, lower case, digits and other characters.</summary>
        private static NET_API_STATUS Validate(string password)
        {
            if (string.IsNullOrEmpty(password))
                return NET_API_STATUS.NERR_BadPassword;
            if (password.Length < 8)
                return NET_API_STATUS.NERR_PasswordTooShort;
            if (password.Length > 128)
                return NET_API_STATUS.NERR_PasswordTooLong;

            var characterClasses = new Func<char, bool>[] { char.IsUpper, char.IsLower, char.IsDigit, c => !char.IsLetterOrDigit(c) };
            return characterClasses.Count(password.Any) < 3 ? NET_API_STATUS.NERR_PasswordNotComplexEnough : NET_API_STATUS.NERR_Success;
        }

        /// <summary>Starts DBChecker.exe found beside the setup, with the Standard.xml of the chosen installation when it has one.</summary>
        public async Task<bool> StartDbCheckerAsync()
        {
            var directory = RuntimeInformations.GetExecutingDirectory();
            var exe = new[] { directory.Combine("DBChecker.exe"), directory.Combine("DBChecker", "DBChecker.exe") }
                .FirstOrDefault(x => File.Exists(x.NormalizedPath));
            if (exe == null)
            {
                Logger.LogError("DBChecker.exe wurde in {directory} nicht gefunden", directory);
                return false;
            }

            var installation = RuntimeConfiguration.GetInstallationInformation();
            var arguments = installation?.HasStandardXml == true
                ? $"/standardxml \"{installation.Installationspath.Combine("Daten", "Update", "Standard.xml")}\""
                : string.Empty;
            try
            {
                await StartProcessAsync(new ProcessStartInfo(exe.NormalizedPath, arguments));
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "DB-Checker konnte nicht gestartet werden");
                return false;
            }
        }

        public void OpenFile(IComparablePath file)
        {
            Process.Start(new ProcessStartInfo(file.NormalizedPath) { UseShellExecute = true });
        }

        /// <summary>Restore points are Windows-only work that this stand-in does not do; the answer says so.</summary>
        public Task<string> CreateRestorePoint(string description)
        {
            return Task.FromResult(Uebersetzung.TT("Systemwiederherstellungspunkte werden von diesem Setup nicht erstellt."));
        }

        public Task StartProcessAsync(ProcessStartInfo startInfo)
        {
            return Task.Run(() => Process.Start(startInfo));
        }
    }
}
