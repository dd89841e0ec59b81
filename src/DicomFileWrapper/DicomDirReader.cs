using System.Collections.Generic;
using System.IO;
using UnmanagedDcmtk;

namespace DicomFileWrapper {
    public enum DirectoryEntryType {
        OTHER,
        IMAGE,
        VOLUME
    }

    public class DirectoryEntry {
        public DirectoryEntryType ItemType { get; set; }
        public string RelativePath { get; set; }
        public string SeriesUID { get; set; }
    }

    /// <summary>
    /// Lists the files that a DICOMDIR names, in the order of its directory records, each with the series that holds
    /// it. An image of a CT or X-ray 3D SOP class counts as a volume.
    /// </summary>
    public static class DicomDirReader {
        private static readonly HashSet<string> VolumeClasses = new HashSet<string> {
            "1.2.840.10008.5.1.4.1.1.2", "1.2.840.10008.5.1.4.1.1.2.1", "1.2.840.10008.5.1.4.1.1.13.1.2"
        };

        /// <summary>
        /// Nothing for a path that is null or names no DICOMDIR.
        /// </summary>
        public static IEnumerable<DirectoryEntry> GetEntries(string path) {
            var entries = new List<DirectoryEntry>();
            if (path == null || !File.Exists(path)) return entries;
            var dicomDir = new DcmDataset();
            dicomDir.Read(File.ReadAllBytes(path));
            var records = dicomDir.Find(DcmDictionary.Tag(0x0004, 0x1220));
            if (records == null) return entries;
            string seriesUid = null;
            foreach (var record in records.Items) {
                var type = record.GetString(DcmDictionary.Tag(0x0004, 0x1430));
                if (type == "SERIES") seriesUid = record.GetString(DcmDictionary.Tag(0x0020, 0x000E));
                var file = record.GetString(DcmDictionary.Tag(0x0004, 0x1500));
                if (file == null) continue;
                entries.Add(new DirectoryEntry {
                    ItemType = type != "IMAGE" ? DirectoryEntryType.OTHER
                        : VolumeClasses.Contains(record.GetString(DcmDictionary.Tag(0x0004, 0x1510)) ?? "") ? DirectoryEntryType.VOLUME
                        : DirectoryEntryType.IMAGE,
                    RelativePath = file,
                    SeriesUID = seriesUid
                });
            }
            return entries;
        }
    }
}
