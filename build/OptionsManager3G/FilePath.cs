/*
 * Wraps one path string and derives from it a file name, a lower-cased extension and a read-only
 * stream; the constructor does not check or normalize the path.
 */
using System;
using System.IO;

namespace SIDEXISNG
{
    public class FilePath
    {
        public FilePath(string filepath)
        {
            CompletePath = filepath;
        }

        public string CompletePath { get;}

        public string FileName
        {
            get
            {
                return Path.GetFileName(CompletePath);
            }
        }

        public string FileExtension
        {
            get
            {
                // Lower-casing lets callers compare extensions directly: "Data.INI" gives ".ini",
                // and a path without an extension gives "".
                return (Path.GetExtension(CompletePath) ?? String.Empty).ToLowerInvariant();
            }
        }

        public Stream VerifyReadableStream(bool createIfNotExisting = false)
        {
            if (File.Exists(CompletePath))
                return File.Open(CompletePath, FileMode.Open, FileAccess.Read);
            if (createIfNotExisting)
            {
                return File.Open(CompletePath, FileMode.OpenOrCreate, FileAccess.Read);
            }
            throw new ArgumentException(string.Format("File '{0}' does not exist.", CompletePath));
        }
    }
}
