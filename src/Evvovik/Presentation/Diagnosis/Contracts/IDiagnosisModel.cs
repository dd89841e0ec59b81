using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.Presentation.Diagnosis.Contracts
{
    /// <summary>
    /// Holds the media the diagnosis screen is working on.
    /// </summary>
    public interface IDiagnosisModel
    {
        /// <summary>
        /// This contains the actual selected Image Model.
        /// </summary>
        IMediaBaseModel CurrentMediaBaseModel { get; set; }

        /// <summary>
        /// Callback intended to run when the current media changes.
        /// </summary>
        Action CurrentMediaBaseModelChanged { get; set; }
    }
}
