// Stand-in for the maker's installer engine (IxveNor.Setup.Controls, not part of this repository): its WPF
// parts, plain.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using IxveNor.Setup.Controls.Models;
using IxveNor.Translation.Text;

namespace IxveNor.Setup.Controls.Translation
{
    /// <summary>Texts that are made again in the current language on ReTranslate.</summary>
    public class TranslatableTextCollection : ObservableCollection<TranslatableText>
    {
        public void Add(Func<string> text)
        {
            Add(new TranslatableText(text));
        }

        public void ReTranslate()
        {
            foreach (var text in this)
                text.Translate();
        }
    }

    /// <summary>A language of the language list; Token is its culture name, e.g. de-DE.</summary>
    public class DisplayLanguage
    {
        public DisplayLanguage(string token, string name)
        {
            Token = token;
            Name = name;
        }

        public string Token { get; }

        public string Name { get; }

        /// <summary>German, the language of the texts, and each language with a translation table beside the program.</summary>
        public static List<DisplayLanguage> GetAvailableLanguages()
        {
            return new[] { "de-DE" }
                .Concat(Uebersetzung.GetTranslatedLanguages())
                .Select(token => new DisplayLanguage(token, new CultureInfo(token).NativeName))
                .ToList();
        }
    }
}
