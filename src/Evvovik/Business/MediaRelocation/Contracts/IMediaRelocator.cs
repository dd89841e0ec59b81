using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace Evvovik.Business.MediaRelocation.Contracts
{
    /// <summary>
    /// Relocates one outsourced media tree, finding the place its files were moved to.
    /// </summary>
    public interface IMediaRelocator
    {
        void Relocate(IRootTreeNode<TypedMediaSummary> mediaBaseRoot);
    }
}
