// Stand-in for the maker's installer engine (IxveNor.Setup.Models, not part of this repository): a plain model class.
namespace IxveNor.Setup.Models.Enums
{
    /// <summary>What happens to a program when the installer or uninstaller runs.</summary>
    public enum ProgramSelectionOptions
    {
        NotIncluded,
        Installed,
        Add,
        Update,
        Repair,
        Downgrade,
        Uninstall,
    }
}
