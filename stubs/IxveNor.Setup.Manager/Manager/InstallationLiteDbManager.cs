// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models.Setup;
using LiteDB;

namespace IxveNor.Setup.Manager.Manager
{
    /// <summary>
    /// Reads the slideshow from SlideShow.db beside the setup: collection "slides" with Base64String,
    /// Link, Language (two letters, e.g. de) and Kuerzel (empty for every language version).
    /// </summary>
    public class InstallationLiteDbManager : IInstallationLiteDbManager
    {
        private IRuntimeInformations RuntimeInformations { get; }

        public InstallationLiteDbManager(IRuntimeInformations runtimeInformations)
        {
            RuntimeInformations = runtimeInformations;
        }

        public IEnumerable<SlideShowElement> GetSlideShowElements(CultureInfo culture, string languageKey)
        {
            var file = RuntimeInformations.GetExecutingDirectory().Combine("SlideShow.db").NormalizedPath;
            if (!File.Exists(file))
                return Enumerable.Empty<SlideShowElement>();

            using var database = new LiteDatabase($"Filename={file};ReadOnly=true");
            return database.GetCollection("slides")
                .Find(Query.EQ("Language", culture.TwoLetterISOLanguageName))
                .Where(x => string.IsNullOrEmpty(x["Kuerzel"].AsString) || x["Kuerzel"].AsString == languageKey)
                .Select(x => new SlideShowElement { Base64String = x["Base64String"].AsString, Link = x["Link"].AsString })
                .ToList();
        }
    }
}
