using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Model.MediaManagement.Client.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// View set media summary meta data container.
    /// </summary>
    /// <seealso cref="MediaSummaryContainerBase" />
    /// <seealso cref="IViewsetContainer" />
    internal class ViewsetContainer : MediaSummaryContainerBase, IViewsetContainer
    {
        private GenericScanMediaSummary viewsetMedia;
        
        /// <summary>
        /// The view set is stored as given, with no null check; both GetInfo and
        /// GetContainingSummaries hand that value on unchanged.
        /// </summary>
        public ViewsetContainer(GenericScanMediaSummary viewset, ContainerContext containerContext) : base(containerContext)
        {
            ViewsetMedia = viewset;
        }
    
        /// <summary>
        /// Gets the viewset media.
        /// </summary>
        public GenericScanMediaSummary ViewsetMedia { get => viewsetMedia;
            // Only the constructor sets this, so the wrapped view set stays fixed for the
            // container's lifetime.
            private set
            {
                viewsetMedia = value;
            }
        }

        /// <summary>
        /// Gets the information.
        /// </summary>
        /// <returns></returns>
        protected override ContainerInfo GetInfo()
        {
            // The info is built from the wrapped view set together with this container, so it
            // reflects whichever summary was last assigned to ViewsetMedia.
            return new ContainerInfo(ViewsetMedia, this);
        }

        /// <summary>
        /// Gets the containing summaries.
        /// </summary>
        /// <returns></returns>
        public override System.Collections.Generic.IEnumerable<IMediaSummary> GetContainingSummaries()
        {
            // AsEnumerable comes from VelnoLin.Tools.Extensions, which wraps the single view set as
            // a sequence, so this container always reports exactly the one summary it was built
            // with.
            return ViewsetMedia.AsEnumerable();
        }
    }
}
