// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxveNor.Setup.Manager.Interfaces.Manager;

namespace IxveNor.Setup.Manager.Manager
{
    /// <summary>Keeps what a run changes, so that a cancelled installation can be rolled back.</summary>
    public class BackupManager : IBackupManager
    {
        private readonly string backupDirectory = Path.Combine(Path.GetTempPath(), "IxveNorSetupBackup_" + Guid.NewGuid().ToString("N"));

        // Each changed file and the copy of what it held before; null when it did not exist.
        private readonly Dictionary<string, string> changedFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> skippedPaths = new List<string>();

        public void SaveBeforeChange(string file, bool keepCopy)
        {
            lock (changedFiles)
            {
                if (changedFiles.ContainsKey(file))
                    return;

                string copy = null;
                if (keepCopy && File.Exists(file))
                {
                    copy = Path.Combine(backupDirectory, changedFiles.Count.ToString());
                    Directory.CreateDirectory(backupDirectory);
                    File.Copy(file, copy);
                }

                changedFiles.Add(file, copy);
            }
        }

        public void AddSkipped(string path)
        {
            skippedPaths.Add(path);
        }

        public Task RestoreStateBeforeInstallation()
        {
            return Task.Run(() =>
            {
                foreach (var changed in changedFiles)
                {
                    if (changed.Value != null)
                        File.Copy(changed.Value, changed.Key, true);
                    else if (File.Exists(changed.Key))
                        File.Delete(changed.Key);
                }

                // Folders that the run created are removed when they are empty again, the deepest first.
                foreach (var directory in changedFiles.Where(x => x.Value == null).Select(x => Path.GetDirectoryName(x.Key)).Distinct().OrderByDescending(x => x.Length))
                {
                    if (Directory.Exists(directory) && !Directory.EnumerateFileSystemEntries(directory).Any())
                        Directory.Delete(directory);
                }
            });
        }

        public Task<bool> TryDeleteSkippedFilesAndDirectories()
        {
            return Task.Run(() =>
            {
                foreach (var path in skippedPaths.ToList())
                {
                    try
                    {
                        if (File.Exists(path))
                            File.Delete(path);
                        else if (Directory.Exists(path))
                            Directory.Delete(path, true);
                        skippedPaths.Remove(path);
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                    }
                }

                return !skippedPaths.Any();
            });
        }
    }
}
