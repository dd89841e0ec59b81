using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;

namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    /// <summary>
    /// Describes the interface of the tiff/volume exports
    /// </summary>
    public interface IVolumeExporter : IMediaFileExporter
    {
        /// <summary>
        /// Exports one volume to each descriptor given and returns a sequence of results.
        /// </summary>
        IEnumerable<VolumeExportResult> Export(Guid volumeGuid, IEnumerable<IVolumeExportDescriptor> volumeExportDescriptors);
    }
}
