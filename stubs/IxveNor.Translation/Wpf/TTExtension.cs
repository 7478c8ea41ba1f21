// Stand-in for the maker's translation library IxveNor.Translation (not part of this repository).
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace IxveNor.Translation.Wpf
{
    /// <summary>{TT 'German text'}: a text that follows the current language.</summary>
    public class TTExtension : MarkupExtension
    {
        public TTExtension(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public TTDecorator Decorator { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new Binding(nameof(TranslationSource.Value)) { Source = new TranslationSource(Text, Decorator) }.ProvideValue(serviceProvider);
        }
    }
}
