/*
 * Expands a Windows path to its long form with kernel32's GetLongPathName. Any path with a reparse
 * point (such as a symbolic link or junction) in any component is returned unchanged before the
 * API is called. If the API call fails, a warning is logged and the input is returned unchanged.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace SIDEXISNG
{
    internal class LongPathNameProvider
    {
        private readonly ILogger _logger;

        internal LongPathNameProvider(ILogger logger)
        {
            _logger = logger;
        }

        internal string TryGetLongPathName(string path)
        {
            // The reparse-point test runs before the API call, so a path through a link keeps the
            // form the caller gave it.
            if (ContainsSymbolicLink(path))
            {
                return path;
            }
            string longPathName = TryGetLongPathNameByPInvoke(path);
            // The helper signals failure of the API call with an empty string.
            if (longPathName == string.Empty)
            {
                _logger.Warn(string.Format("GetLongPathName (PInvoke) returned with error. Returning path '{0}' unchanged.", path));
                return path;
            }
            return longPathName;
        }

        [DllImport("kernel32", SetLastError = false)]
        private static extern int GetLongPathName(string lpszShortPath, StringBuilder lpszLongPath, int bufSize);

        private static string TryGetLongPathNameByPInvoke(string path)
        {
            StringBuilder longPath = new StringBuilder(255);
            int bufferCount = GetLongPathName(path, longPath, longPath.Capacity);
            // A result below the capacity is the number of characters copied. For example, 40 is
            // less than 255, so 40 characters are taken.
            if (bufferCount > 0 && bufferCount < longPath.Capacity)
            {
                return longPath.ToString(0, bufferCount);
            }
            // A result of at least the capacity is the required buffer size, counting the
            // terminator. For example, 300 grows the buffer to 300, and the second call fills it.
            if (bufferCount > 0)
            {
                longPath.Clear();
                longPath.Capacity = bufferCount;
                bufferCount = GetLongPathName(path, longPath, longPath.Capacity);
                return longPath.ToString(0, bufferCount);
            }
            return string.Empty;
        }

        private static bool ContainsSymbolicLink(string shortPath)
        {
            // "C:\A\B" splits into "C:", "A" and "B", and the prefixes "C:", "C:\A" and "C:\A\B"
            // are tested in turn.
            string[] s = shortPath.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            string partialPath = string.Empty;
            foreach (var fragment in s)
            {
                partialPath += fragment;
                // File.GetAttributes throws for a prefix that does not exist, and the exception
                // reaches the caller of TryGetLongPathName.
                if (File.GetAttributes(partialPath).HasFlag(FileAttributes.ReparsePoint))
                {
                    return true;
                }
                partialPath += "\\";
            }
            return false;
        }
    }
}
