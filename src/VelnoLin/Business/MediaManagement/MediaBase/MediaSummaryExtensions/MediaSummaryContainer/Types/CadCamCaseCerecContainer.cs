/*
 * Wraps one CadCamCaseMediaSummary in a container that has no linked children, so the case itself
 * is the only summary it reports. The base constructor registers the instance with the shared
 * context, and the info record is built from the same case the first time Info is read.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    using MediaSummaryTypes = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes;
    internal class CadCamCaseCerecContainer : MediaSummaryContainerBase, ICadCamCaseCerecContainer
    {
        public CadCamCaseCerecContainer(ContainerContext containerContext, MediaSummaryTypes.Types.CadCamCaseMediaSummary cadCamCase) : base(containerContext)
        {
            CadCamCase = cadCamCase;
        }

        public MediaSummaryTypes.Types.CadCamCaseMediaSummary CadCamCase { get; private set; }

        public override IEnumerable<IMediaSummary> GetContainingSummaries()
        {
            // Returns a new one-element list on each call, so callers can change it without
            // affecting the container. A null case still yields one null entry.
            return new List<IMediaSummary> { CadCamCase };
        }

        protected override ContainerInfo GetInfo()
        {
            return new ContainerInfo(CadCamCase, this);
        }
    }
}
