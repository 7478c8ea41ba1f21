// Stand-in for the maker's installer engine (IxveNor.Setup.Models, not part of this repository): a plain model class.
namespace IxveNor.Setup.Models.Interfaces
{
    /// <summary>A file or folder path that compares without regard to case or trailing separators.</summary>
    public interface IComparablePath
    {
        string NormalizedPath { get; }

        IComparablePath NormalizePath();

        bool IsEqual(IComparablePath other);

        bool IsEmptyOrWhitespace();

        IComparablePath Combine(params string[] parts);
    }
}
