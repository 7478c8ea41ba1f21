// Stand-in for the maker's logging library IxveNor.Logging (not part of this repository).
using System.IO;

namespace IxveNor.Logging
{
    public class LoggerFactoryConfiguration
    {
        public string ApplicationName { get; set; }

        public DirectoryInfo LogFileDirectory { get; set; }

        /// <summary>One file for the whole run instead of one file a day.</summary>
        public bool ShouldCreateSingleFile { get; set; }
    }
}
