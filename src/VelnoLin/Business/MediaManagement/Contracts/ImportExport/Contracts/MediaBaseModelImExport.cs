/*
 * Flat record of one media item in a tree: own GUID, optional parent GUID, root GUID, descriptor
 * logical name, initial flag and anatomic regions.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class MediaBaseModelImExport
    {
        public Guid Guid { get; set; }

        public Guid? Parent { get; set; }

        public Guid Root { get; set; }

        public string DescriptorLogicalName { get; set; }

        public bool IsInitial { get; set; }

        public List<string> AnatomicRegions { get; set; }
    }
}
