// Stand-in for the maker's translation library IxveNor.Translation (not part of this repository):
// a small working replacement. The source texts are German; a table file beside the program,
// "Uebersetzung.<language>.txt" with one "German text=translation" a line, translates them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IxveNor.Translation.Text
{
    public static class Uebersetzung
    {
        /// <summary>Marks the start of a note that tells translators where a text is used.</summary>
        private const string NoteMarker = "^°";

        private const string TablePrefix = "Uebersetzung.";
        private const string TableExtension = ".txt";

        private static Dictionary<string, string> table = new Dictionary<string, string>();

        /// <summary>Raised after <see cref="SetLanguage"/> has switched the table.</summary>
        public static event EventHandler LanguageChanged;

        private static string TableDirectory => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>The languages that have a table beside the program (German needs none).</summary>
        public static IEnumerable<string> GetTranslatedLanguages()
        {
            return Directory.GetFiles(TableDirectory, TablePrefix + "*" + TableExtension)
                .Select(file => Path.GetFileName(file))
                .Select(name => name.Substring(TablePrefix.Length, name.Length - TablePrefix.Length - TableExtension.Length));
        }

        /// <summary>Switches to the table of the language; a language without a table shows the German texts.</summary>
        public static void SetLanguage(string language)
        {
            var newTable = new Dictionary<string, string>();
            var file = Path.Combine(TableDirectory, TablePrefix + language + TableExtension);
            if (File.Exists(file))
            {
                foreach (var line in File.ReadAllLines(file))
                {
                    var separator = line.IndexOf('=');
                    if (separator > 0)
                        newTable[line.Substring(0, separator)] = line.Substring(separator + 1);
                }
            }
            table = newTable;
            LanguageChanged?.Invoke(null, EventArgs.Empty);
        }

        public static string TT(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            if (table.TryGetValue(text, out var translation))
                return translation;
            var noteStart = text.IndexOf(NoteMarker, StringComparison.Ordinal);
            var withoutNote = noteStart < 0 ? text : text.Substring(0, noteStart);
            return table.TryGetValue(withoutNote, out translation) ? translation : withoutNote;
        }

        public static string FormatTT(string text, params object[] args)
        {
            return string.Format(TT(text), args);
        }

        public static string DoppelpunktTT(string text)
        {
            return TT(text) + ":";
        }
    }
}
