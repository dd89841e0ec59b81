/*
 * Flat record of a finding that refers to its doctor and media by GUID and keeps anatomic regions
 * as one string.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class FindingImExport
    {
        public Guid ResponsibleDoctor { get; set; }

        public Guid AssociatedMedia { get; set; }

        public string Description { get; set; }

        public DateTime CreationTimeStamp { get; set; }

        public string AnatomicRegions { get; set; }
    }
}
