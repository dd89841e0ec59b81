using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.Exceptions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using Evvovik.Business.MediaRelocation.Contracts;

namespace Evvovik.Business.MediaRelocation.Client
{
    /// <summary>
    /// Relocates an outsourced media tree from the place that its outsourcing information names: the
    /// stored folder, or the immigration path of the options manager for a removable volume.
    /// </summary>
    public class MediaRelocator : IMediaRelocator
    {
        private readonly IMediaRelocatorModel _mediaRelocatorModel;

        public MediaRelocator(IMediaRelocatorModel mediaRelocatorModel)
        {
            _mediaRelocatorModel = mediaRelocatorModel;
        }

        public void Relocate(IRootTreeNode<TypedMediaSummary> mediaBaseRoot)
        {
            var relocationDirectory = _mediaRelocatorModel.GetOutsourcingDirectory(mediaBaseRoot);
            if (!_mediaRelocatorModel.CanRelocate(mediaBaseRoot, relocationDirectory))
            {
                throw new FenterixMediaRelocationException(mediaBaseRoot.MediaSummary,
                    new DirectoryNotFoundException($"The outsourced files of media '{mediaBaseRoot}' are not accessible in '{relocationDirectory}'."));
            }

            _mediaRelocatorModel.Relocate(mediaBaseRoot, relocationDirectory);
        }
    }
}
