/*
 * Flat import/export record of an extension media item that refers to parent, root and descriptor
 * by GUID or logical name, and names its file and preview by path.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class ExtensionMediaBaseModelImExport
    {
        public Guid Guid { get; set; }

        public Guid? Parent { get; set; }

        public Guid Root { get; set; }

        public string DescriptorLogicalName { get; set; }

        public string Name { get; set; }

        public DateTime CreationTimeStamp { get; set; }

        public string FilePath { get; set; }

        public string PreviewFilePath { get; set; }

        public string FileType { get; set; }
    }
}
