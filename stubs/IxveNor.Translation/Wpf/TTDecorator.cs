// Stand-in for the maker's translation library IxveNor.Translation (not part of this repository).
namespace IxveNor.Translation.Wpf
{
    /// <summary>What a {TT} text gets added after its translation.</summary>
    public enum TTDecorator
    {
        None,
        Doppelpunkt,
    }
}
