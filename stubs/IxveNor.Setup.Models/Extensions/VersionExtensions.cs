// Stand-in for the maker's installer engine (IxveNor.Setup.Models, not part of this repository): a plain model class.
using System;

namespace IxveNor.Setup.Models.Extensions
{
    public static class VersionExtensions
    {
        /// <summary>The version without its revision, e.g. 25.1.3 for 25.1.3.417.</summary>
        public static string ToShortString(this Version version)
        {
            return version.ToString(version.Build < 0 ? 2 : 3);
        }
    }
}
