// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Manager.IO
{
    public class FileSystemManager : IFileSystemManager
    {
        public bool PathExists(IComparablePath path)
        {
            return Directory.Exists(path.NormalizedPath) || File.Exists(path.NormalizedPath);
        }

        public bool FileExists(IComparablePath path)
        {
            return File.Exists(path.NormalizedPath);
        }

        public Task<string> ReadFile(IComparablePath file)
        {
            return Task.Run(() => File.ReadAllText(file.NormalizedPath));
        }

        public Task<bool> DirectoryCreateAsync(IComparablePath directory)
        {
            return Task.Run(() =>
            {
                try
                {
                    Directory.CreateDirectory(directory.NormalizedPath);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            });
        }

        public IComparablePath DirectoryRoot(IComparablePath path)
        {
            return new ComparablePath(Path.GetPathRoot(path.NormalizedPath));
        }

        public Task<FileSystemRightsError> CheckRightsAsync(IComparablePath directory)
        {
            return Task.Run(() =>
            {
                var path = directory.NormalizedPath;
                var created = !Directory.Exists(path);
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                {
                    return FileSystemRightsError.DirectoryCreateNotPossible;
                }

                var file = Path.Combine(path, Guid.NewGuid() + ".tmp");
                var failedStep = FileSystemRightsError.FileCreateNotPossible;
                try
                {
                    File.Create(file).Dispose();
                    failedStep = FileSystemRightsError.FileWriteNotPossible;
                    File.WriteAllText(file, nameof(CheckRightsAsync));
                    failedStep = FileSystemRightsError.FileReadNotPossible;
                    File.ReadAllText(file);
                    failedStep = FileSystemRightsError.FileDeleteNotPossible;
                    File.Delete(file);
                    failedStep = FileSystemRightsError.None;
                }
                catch (Exception)
                {
                }

                // A folder made only for the test is removed again, so the path check still sees it missing.
                if (created)
                    Directory.Delete(path, true);
                return failedStep;
            });
        }

        public Task<FileSystemRightsError> CheckSpaceAsync(IComparablePath directory, long bytes)
        {
            return Task.Run(() =>
            {
                try
                {
                    var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(directory.NormalizedPath)));
                    return drive.AvailableFreeSpace >= bytes ? FileSystemRightsError.None : FileSystemRightsError.NotEnoughSpace;
                }
                catch (Exception)
                {
                    return FileSystemRightsError.SpaceCouldNotBeDetermined;
                }
            });
        }

        public Task<long> GetDirectorySize(string path)
        {
            var directory = new ComparablePath(path).NormalizedPath;
            return Task.Run(() => Directory.Exists(directory)
                ? Directory.GetFiles(directory, "*", SearchOption.AllDirectories).Sum(file => new FileInfo(file).Length)
                : 0L);
        }

        public IComparablePath GetSpecialFolderPath(Environment.SpecialFolder folder)
        {
            return new ComparablePath(Environment.GetFolderPath(folder));
        }
    }
}
