/*
 * Each method calls the same-named IxveNor.Translation.Text.Uebersetzung method and passes its
 * result through Branding.ReplaceBranding.
 */
using IxveNor.Translation.Text;

namespace IxveNor.Setup.Translation {
    public static class Uebersetzung {
        public static string TT(string text) {
            return Branding.ReplaceBranding(IxveNor.Translation.Text.Uebersetzung.TT(text));
        }

        /// <summary>
        /// Branding runs after formatting, so any "IxveNor" coming from args is replaced too.
        /// </summary>
        public static string FormatTT(string text, params object[] args) {
            return Branding.ReplaceBranding(IxveNor.Translation.Text.Uebersetzung.FormatTT(text, args));
        }

        public static string DoppelpunktTT(string text) {
            return Branding.ReplaceBranding(IxveNor.Translation.Text.Uebersetzung.DoppelpunktTT(text));
        }
    }
}
