// Stand-in for the maker's logging library IxveNor.Logging (not part of this repository).
using System;

namespace IxveNor.Logging.Attributes
{
    /// <summary>Marks a property whose value comes from dependency injection.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DIAttribute : Attribute
    {
    }
}
