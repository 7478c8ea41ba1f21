// Stand-in for the maker's installer engine (IxveNor.Setup.Models, not part of this repository): a plain model class.
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Models
{
    public class ComparablePath : IComparablePath
    {
        public ComparablePath()
        {
        }

        public ComparablePath(string path)
        {
            Path = path;
        }

        /// <summary>The path as written; in a setup file it is the element's text.</summary>
        [XmlText]
        public string Path { get; set; }

        /// <summary>The path with this system's separators and without a trailing separator (a root keeps its own).</summary>
        public string NormalizedPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Path))
                    return string.Empty;
                var path = Path.Trim().Replace('\\', System.IO.Path.DirectorySeparatorChar).Replace('/', System.IO.Path.DirectorySeparatorChar);
                var trimmed = path.TrimEnd(System.IO.Path.DirectorySeparatorChar);
                return trimmed.Length == 0 || trimmed.EndsWith(":") ? path : trimmed;
            }
        }

        public static bool IsNullOrEmpty(IComparablePath path)
        {
            return path == null || path.IsEmptyOrWhitespace();
        }

        public IComparablePath NormalizePath()
        {
            return new ComparablePath(NormalizedPath);
        }

        public bool IsEqual(IComparablePath other)
        {
            return other != null && string.Equals(NormalizedPath, other.NormalizedPath, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsEmptyOrWhitespace()
        {
            return string.IsNullOrWhiteSpace(Path);
        }

        public IComparablePath Combine(params string[] parts)
        {
            return new ComparablePath(System.IO.Path.Combine(new[] { NormalizedPath }.Concat(parts).Where(part => !string.IsNullOrEmpty(part)).ToArray()));
        }

        public override string ToString()
        {
            return NormalizedPath;
        }
    }
}
