// Stand-in for the maker's installer engine (IxveNor.Setup.Models, not part of this repository): a plain model class.
namespace IxveNor.Setup.Models.Enums.Setup
{
    public enum FileSystemRightsError
    {
        None,
        Undefined,
        DirectoryCreateNotPossible,
        FileCreateNotPossible,
        FileWriteNotPossible,
        FileReadNotPossible,
        FileDeleteNotPossible,
        NotEnoughSpace,
        SpaceCouldNotBeDetermined,
    }

    public enum ExecuteCheckResult
    {
        Valid,
        InvalidServerVersion,
    }

    /// <summary>What the installer does with a file that another process holds.</summary>
    public enum FileIsBlockedResult
    {
        Retry,
        KillProcess,
        CancelSetup,
    }
}
