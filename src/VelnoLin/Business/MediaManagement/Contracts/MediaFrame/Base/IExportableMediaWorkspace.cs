using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// Specifies an exportable media workspace.
    /// </summary>
    public interface IExportableMediaWorkspace
    {
        /// <summary>
        /// Gets the exportable media frames.
        /// </summary>
        IEnumerable<IMediaFrameModel> ExportableMediaFrames { get; }
    }
}
