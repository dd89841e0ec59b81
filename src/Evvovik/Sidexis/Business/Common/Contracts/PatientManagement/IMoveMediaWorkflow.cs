using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.Sidexis.Business.Common.Contracts.PatientManagement
{
    /// <summary>
    /// Moves media to another patient through a workflow.
    /// </summary>
    public interface IMoveMediaWorkflow
    {
        /// <summary>
        /// Check if media move functionality is available.
        /// </summary>
        bool CanMoveMedia(IMediaBaseModel selectedMedia);

        /// <summary>
        /// Check CanMoveMedia before calling this.
        /// </summary>
        void MoveMedia(IMediaBaseModel selectedMedia);
    }
}
