using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;

namespace VelnoLin.Infrastructure.Core
{
    /// <summary>Parent class for getting info about a local file path.</summary>
    public abstract class LocalPathInfoProvider
    {
        /// <summary>Tests whether a given path is local (active on the current computer).</summary>
        /// <param name="path">The path to test.</param>
        /// <param name="checkIfUnc">If true, any path that is not a UNC path is treated as local.</param>
        /// <returns>True if the path is local, otherwise false.</returns>
        public static bool PathIsLocal(string path, bool checkIfUnc = true)
        {
            // Check if the path is a local URI and not remote IP.
            try
            {
                // With checkIfUnc set, anything Uri does not parse as an absolute UNC path counts
                // as local, including relative paths and URLs to other hosts.
                if (checkIfUnc && !PathIsUnc(path))
                {
                    return true;
                }

                // These are substring tests on the host of a UNC path (or on the whole path
                // otherwise), so a host such as "localhost2" also counts as local.
                var hostPart = Uri.TryCreate(path, UriKind.Absolute, out var uncUri) && uncUri.IsUnc ? uncUri.Host : path;
                return PathContainsLocalhost(hostPart) || PathContainsLocalIp(hostPart) || PathContainsLocalServername(hostPart);
            }
            catch
            {
                // Any exception from the checks, such as a null path reaching ToLower, is reported
                // as not local rather than thrown.
                return false;
            }
        }

        /// <summary>Tries to get the drive letter (with the following colon) from a local path.</summary>
        /// <param name="path">>The path to search for a drive letter.</param>
        /// <returns>A nullable drive letter (with the following colon) corresponding to the given <paramref name="path"/>.</returns>
        public static string TryGetDriveLetterFromLocalPath(string path)
        {
            string driveLetter;

            try
            {
                var file = new FileInfo(path);

                // FileInfo resolves a relative path against the current directory, so the root
                // returned is that directory's drive, for example "C:\" with the trailing
                // separator, or the "\\server\share" part for a UNC path.
                var fileRootPath = Path.GetPathRoot(file.FullName);

                driveLetter = fileRootPath;
            }
            catch
            {
                driveLetter = null;
            }

            return driveLetter;
        }

        /// <summary>Tries to get the local path corresponding to the given path.</summary>
        /// <param name="path">>The path to convert.</param>
        /// <returns>A nullable local file path corresponding to the given <paramref name="path"/>.</returns>
        public static string TryGetLocalPath(string path)
        {
            string localPath;

            try
            {
                // PathIsLocal is called with its default here, so non-UNC paths are returned
                // unchanged without being checked.
                if (!PathIsLocal(path))
                {
                    localPath = null;
                }
                else if (PathIsUnc(path))
                {
                    var localUncPath = GetLocalPathFromUnc(path);
                    if (!string.IsNullOrWhiteSpace(localUncPath))
                    {
                        localPath = localUncPath;
                    }
                    else
                    {
                        localPath = null;
                    }
                }
                else
                {
                    localPath = path;
                }
            }
            catch
            {
                localPath = null;
            }

            return localPath;
        }

        // Checks for localhost or 127.0.0.1 in the path.
        private static bool PathContainsLocalhost(object path)
        {
            if (((string)path).ToLower().Contains("localhost"))
            {
                return true;
            }

            return ((string)path).ToLower().Contains("127.0.0.1");
        }

        // Checks for any local IP addresses in the path.
        private static bool PathContainsLocalIp(object path)
        {
            var localIpAddressList = GetLocalIpAddresses();
            if (localIpAddressList == null)
            {
                return false;
            }

            foreach (var ip in localIpAddressList)
            {
                if (((string)path).ToLower().Contains(ip.ToString().ToLower()))
                {
                    return true;
                }
            }

            return false;
        }

        // Checks for any local servername in the path.
        private static bool PathContainsLocalServername(object path)
        {
            var machineName = Environment.MachineName.ToLower();
            return ((string)path).ToLower().Contains(machineName);
        }

        // Check if the path is a valid UNC.
        private static bool PathIsUnc(object path)
        {
            if (Uri.TryCreate(path as string, UriKind.Absolute, out var result))
            {
                return result.IsUnc;
            }

            return false;
        }

        // Method converting UNC path to local path.
        private static string GetLocalPathFromUnc(object uncPath)
        {
            var machineName = string.Empty;
            // Removes every double backslash, not only the leading pair, so "\\host\share\dir"
            // becomes "host\share\dir" and splits into host, share and the remaining segments.
            uncPath = ((string)uncPath).Replace("\\\\", string.Empty);
            var splitPath = ((string)uncPath).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

            if (splitPath.Length < 2)
            {
                return null;
            }

            // The share lookup goes to the host named in the path, not always to this computer.
            var scope = new ManagementScope($@"\\{splitPath[0]}\root\cimv2");
            var queryString = "Select * From Win32_Share Where Name = '" + splitPath[1].Replace("'", "\\'") + "'";
            var q = new SelectQuery(queryString);
            var search = new ManagementObjectSearcher(scope, q);
            machineName = string.Empty;

            // If the query matches more than one share, the last one wins; if none match, the
            // empty string is returned.
            foreach (ManagementObject mo in search.Get())
            {
                machineName = mo["path"].ToString();
            }

            if (splitPath.Length <= 2 || string.IsNullOrWhiteSpace(machineName))
            {
                return machineName;
            }

            for (var i = 2; i < splitPath.Length; i++)
            {
                // Appends the remaining segments, for example share path "D:\Data" plus "a\b"
                // gives "D:\Data\a\b", without doubling a trailing separator.
                machineName = machineName.EndsWith("\\") ? machineName + splitPath[i] : machineName + "\\" + splitPath[i];
            }

            return machineName;
        }

        // Get all local IPv4 addresses of this host.
        private static System.Collections.Generic.List<IPAddress> GetLocalIpAddresses()
        {
            // Null means no addresses to compare, and the caller then reports the path as not
            // matching a local IP.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return null;
            }

            // Only IPv4 addresses are kept, so an IPv6 host in the path is never matched here.
            return Dns.GetHostEntry(Dns.GetHostName()).AddressList.Where(ip => ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToList();
        }
    }
}
