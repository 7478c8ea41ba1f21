// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System;
using System.Diagnostics;

namespace IxveNor.Setup.Manager
{
    public static class UrlExtensions
    {
        /// <summary>Opens the text in the browser when it is an http or https address.</summary>
        public static void OpenInBrowserWhenUrl(this string url)
        {
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
        }
    }
}
