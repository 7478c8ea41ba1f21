// Stand-in for the maker's schema reader library IxveNor.StandardXmlReader (not part of this repository).
using System.IO;

namespace IxveNor.StandardXmlReader
{
    /// <summary>Tells the reader where the data folder is; the schema file lies in its Update folder.</summary>
    public abstract class XmlLocator
    {
        public abstract DirectoryInfo DataDirectory { get; }

        public string GetStandardXmlFullFileName()
        {
            return Path.Combine(DataDirectory.FullName, "Update", "Standard.xml");
        }
    }
}
