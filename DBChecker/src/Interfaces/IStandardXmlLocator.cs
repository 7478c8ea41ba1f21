/*
 * Accepts a path to the standard XML, then separately reports whether that path and its definition
 * are valid.
 */
namespace DBChecker.Interfaces
{
    public interface IStandardXmlLocator
    {
        void SetXmlPath(string xmlPath);
        bool HasValidPath();
        bool HasValidDefinition();
    }
}
