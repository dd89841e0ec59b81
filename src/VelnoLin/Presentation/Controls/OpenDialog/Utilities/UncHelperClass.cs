using System;
using System.Text.RegularExpressions;

namespace VelnoLin.Presentation.Controls.OpenDialog.Utilities
{
    /// <summary>
    ///     Provides helper methods to check for network paths (UNC).
    /// </summary>
    public class UncHelperClass
    {
        private const string RegexNetworkPath = @"(\\\\)?((?<Folder>[a-zA-Z0-9- ]+)(\\))";

        /// <summary>
        /// A UNC URI also needs at least one name segment followed by a backslash. Other input
        /// returns whether it parses as any absolute URI, so "C:\x" is true too.
        /// </summary>
        internal static bool IsUri(string path)
        {
            Uri networkUri;

            bool isUri = Uri.TryCreate(path, UriKind.Absolute, out networkUri);

            if (networkUri != null && networkUri.IsUnc)
            {
                return Regex.Matches(path, RegexNetworkPath).Count > 0;
            }

            return isUri;
        }

        /// <summary>
        ///     Returns the computer/server name from a UNC path
        /// </summary>
        internal static string ExtractServerName(string path)
        {
            Uri uri;
            if (Uri.TryCreate(path, UriKind.Absolute, out uri))
            {
                // For a path without a host, such as a drive path, this is empty.
                return uri.DnsSafeHost;
            }

            return string.Empty;
        }
    }
}
