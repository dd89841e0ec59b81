/*
 * Top-level container for an import/export payload, holding one list per record kind plus a
 * version tag. The constructor sets a default tag; the lists stay null until assigned.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class GenericImExportData
    {
        public GenericImExportData()
        {
            VersionTag = "4.1.3";
        }

        public string VersionTag { get; set; }

        public List<MediaBaseModelImExport> MediaBaseModels { get; set; }

        public List<MediaDescriptorImExport> MediaDescriptors { get; set; }

        public List<ExtensionMediaBaseModelImExport> ExtensionMediaBaseModels { get; set; }

        public List<UserImExport> Users { get; set; }

        public List<FindingImExport> Findings { get; set; }
    }
}
