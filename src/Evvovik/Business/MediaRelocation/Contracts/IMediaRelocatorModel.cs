using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace Evvovik.Business.MediaRelocation.Contracts
{
    /// <summary>
    /// Brings the files of an outsourced media tree back from its folder or volume onto the media
    /// share and has the server update the tree's records.
    /// </summary>
    public interface IMediaRelocatorModel
    {
        OutsourcingType GetOutsourcingType(TypedMediaSummary mediaBaseModel);

        /// <summary>
        /// The folder that holds the outsourced files, or an empty string when it is not valid.
        /// </summary>
        string GetOutsourcingDirectory(IRootTreeNode<TypedMediaSummary> mediaBaseRoot);

        /// <summary>
        /// The number of the removable volume, or -1 for media outsourced to a folder.
        /// </summary>
        int GetOutsourcingVolumeNumber(IRootTreeNode<TypedMediaSummary> mediaBaseModel);

        bool CanRelocate(IRootTreeNode<TypedMediaSummary> mediaBaseRoot, string relocationDirectory);

        void Relocate(IRootTreeNode<TypedMediaSummary> mediaBaseRoot, string relocationDirectory);
    }
}
