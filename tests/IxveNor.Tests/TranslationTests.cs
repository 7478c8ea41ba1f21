/*
 * Checks that translation helpers replace "IxveNor" in their output with Branding.CompanyName, and
 * that only the setup's own TranslationSource applies that branding. Each test sets the static
 * name and puts it back in finally, so other tests see the default.
 */
using IxveNor.Setup.Translation;
using IxveNor.Translation.Wpf;
using Xunit;

namespace IxveNor.Tests
{
    // Branding.CompanyName is static: every test that sets it runs in this one collection.
    [Collection(nameof(Branding))]
    public class TranslationTests
    {
        [Fact]
        public void TextsAreBrandedAfterTranslation()
        {
            Branding.CompanyName = "Muster GmbH";
            try
            {
                // The expected text drops the "^°Startseite" part of the key and brands what
                // remains.
                Assert.Equal("Willkommen bei Muster GmbH", Uebersetzung.TT("Willkommen bei IxveNor^°Startseite"));
                Assert.Equal("Setup von Muster GmbH Lohn", Uebersetzung.FormatTT("Setup von {0}", "IxveNor Lohn"));
                // The colon is appended after the name has been replaced.
                Assert.Equal("Pfad zu Muster GmbH:", Uebersetzung.DoppelpunktTT("Pfad zu IxveNor"));
            }
            finally
            {
                Branding.CompanyName = "IxveNor";
            }
        }

        [Fact]
        public void OnlyTheDerivedTranslationSourceValueIsBranded()
        {
            Branding.CompanyName = "Muster GmbH";
            try
            {
                var source = new IxveNor.Setup.Translation.TranslationSource("Daten von IxveNor", TTDecorator.Doppelpunkt);
                // Because reading Value through the base type gives a different result, the
                // derived Value hides the base member instead of overriding it.
                IxveNor.Translation.Wpf.TranslationSource baseSource = source;

                Assert.Equal("Daten von Muster GmbH:", source.Value);
                Assert.Equal("Daten von IxveNor:", baseSource.Value);
            }
            finally
            {
                Branding.CompanyName = "IxveNor";
            }
        }
    }
}
