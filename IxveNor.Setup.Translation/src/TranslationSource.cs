/*
 * Binding source whose Value runs the base Translate on Text and Decorator, then applies
 * ReplaceBranding.
 */
using IxveNor.Translation.Wpf;

namespace IxveNor.Setup.Translation {
    public class TranslationSource : IxveNor.Translation.Wpf.TranslationSource {
        public TranslationSource(string text, TTDecorator decorator) : base(text, decorator) { }

        public new object Value {
            get { return Branding.ReplaceBranding(Translate(Text, Decorator)); }
        }
    }
}
