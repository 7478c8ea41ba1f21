// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;

namespace IxveNor.Setup.Manager.BackgroundTasks
{
    /// <summary>Runs a file operation off the UI thread and asks what to do while the file is held.</summary>
    public static class FileTask
    {
        /// <summary>False when the answer to a held file was to cancel the setup.</summary>
        public static async Task<bool> Run(Action action, string file, Func<IComparablePath, BlockingProcess, Task<FileIsBlockedResult>> onFileBlocked)
        {
            while (true)
            {
                try
                {
                    await Task.Run(action);
                    return true;
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                }

                var process = FindProcess(file);
                switch (await onFileBlocked(new ComparablePath(file), process == null ? null : new BlockingProcess { ProcessName = process.ProcessName }))
                {
                    case FileIsBlockedResult.CancelSetup:
                        return false;
                    case FileIsBlockedResult.KillProcess:
                        process?.Kill();
                        process?.WaitForExit(5000);
                        break;
                }
            }
        }

        /// <summary>The running program whose exe is the file, when there is one.</summary>
        private static Process FindProcess(string file)
        {
            return Process.GetProcesses().FirstOrDefault(process =>
            {
                try
                {
                    return string.Equals(process.MainModule?.FileName, file, StringComparison.OrdinalIgnoreCase);
                }
                catch (Exception)
                {
                    return false;
                }
            });
        }

        /// <summary>Copies a folder with its subfolders; each file goes through beforeCopy first.</summary>
        public static void CopyDirectory(string source, string target, Action<string> beforeCopy, params string[] excludedFolders)
        {
            if (!Directory.Exists(source) || string.Equals(Path.GetFullPath(source), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
                return;

            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var relative = file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar);
                if (excludedFolders.Any(folder => relative.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)))
                    continue;

                var targetFile = Path.Combine(target, relative);
                beforeCopy(targetFile);
                Directory.CreateDirectory(Path.GetDirectoryName(targetFile));
                File.Copy(file, targetFile, true);
            }
        }
    }
}
