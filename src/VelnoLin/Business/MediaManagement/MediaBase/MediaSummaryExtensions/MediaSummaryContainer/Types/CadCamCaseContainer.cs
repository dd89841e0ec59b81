/*
 * Groups a CadCamCaseMediaSummary with its linked surface containers and flattens them into one
 * summary list. GetContainingSummaries puts the case first, then appends what each surface link
 * reports, in the collection's enumeration order. The surface collection is stored by reference
 * rather than copied, so later changes made by its owner show through SurfaceLinks.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    using MediaSummaryTypes = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes;
    internal class CadCamCaseContainer : MediaSummaryContainerBase, ICadCamCaseContainer
    {
        private readonly IReadOnlyCollection<ISurfaceContainer> _surfaceLinks;
        private readonly MediaSummaryTypes.Types.CadCamCaseMediaSummary _cadCamCase;

        /// <summary>
        /// The items arrive as SurfaceContainer and are exposed as ISurfaceContainer through the
        /// covariance of IReadOnlyCollection. A null collection is not checked here and would make
        /// GetContainingSummaries throw.
        /// </summary>
        public CadCamCaseContainer(ContainerContext containerContext, MediaSummaryTypes.Types.CadCamCaseMediaSummary cadCamCase, IReadOnlyCollection<SurfaceContainer> surfaceLinks) : base(containerContext)
        {
            _cadCamCase = cadCamCase;
            _surfaceLinks = surfaceLinks;
        }

        protected override ContainerInfo GetInfo()
        {
            return new ContainerInfo(CadCamCase, this);
        }

        public override IEnumerable<IMediaSummary> GetContainingSummaries()
        {
            var result = new List<IMediaSummary> {CadCamCase};

            foreach (var surfaceLink in SurfaceLinks)
            {
                result.AddRange(surfaceLink.GetContainingSummaries());
            }

            return result;
        }

        public IReadOnlyCollection<ISurfaceContainer> SurfaceLinks => _surfaceLinks;
        public MediaSummaryTypes.Types.CadCamCaseMediaSummary CadCamCase => _cadCamCase;
    }
}
