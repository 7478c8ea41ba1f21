// Stand-in for the maker's installer engine (IxveNor.Setup.Controls, not part of this repository): its WPF
// parts, plain.
namespace IxveNor.Setup.Controls.Generated
{
    /// <summary>The names of the setup's functions.</summary>
    public static class SetupFunktionen
    {
        public const string ErmittleUrlAusExePfad = nameof(ErmittleUrlAusExePfad);
    }
}
