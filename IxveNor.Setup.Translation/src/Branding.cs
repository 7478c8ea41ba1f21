using IxveNor.Translation.Text;

namespace IxveNor.Setup.Translation {
    public static class Branding {
        public static string CompanyName { get; set; } = "IxveNor";

        public static string ReplaceBranding(string text) {
            // Ordinal, case-sensitive replace: "ixvenor" or "IXVENOR" stay unchanged. Throws if
            // CompanyName is null or empty.
            return text.Replace("IxveNor", CompanyName);
        }
    }
}
