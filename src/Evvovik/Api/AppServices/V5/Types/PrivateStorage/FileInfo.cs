/*
 * Describes one stored file: name, size in bytes, creation time and a URL to fetch it; this is not
 * System.IO.FileInfo.
 */
using System;

namespace Evvovik.Api.AppServices.V5.Types.PrivateStorage
{
    public class FileInfo
    {
        public string Name { get; set; }

        public long SizeInBytes { get; set; }

        public DateTime CreationTime { get; set; }

        public string GetUrl { get; set; }
    }
}
