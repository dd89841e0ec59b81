/*
 * Answers finding queries for one media item by loading its media model, asking the finding
 * manager for the findings on it, and converting each into an API Finding. Each converted finding
 * carries its responsible doctor as a UserSummary and, only for certain view types, a 3D focus
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools;
using Evvovik.Api.Common.V2.Finding;
using Evvovik.Api.Common.V2.Internal.DomainModel;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Api.Common.V2.Internal.Finding
{
    internal class FindingGateway : IFindingGateway
    {
        private readonly IFindingManager _findingManager;
        private readonly IMediaManager _mediaManager;

        public FindingGateway(IFindingManager findingManager, IMediaManager mediaManager)
        {
            _findingManager = findingManager;
            _mediaManager = mediaManager;
        }

        public IEnumerable<Evvovik.Api.Common.V2.Finding.Finding> GetFindingsForMediaGuid(Guid mediaGuid)
        {
            var iMediaBaseModel = _mediaManager.GetMediaModel<IMediaBaseModel>(mediaGuid);
            var findingOfMedia = _findingManager.GetFindingsOfMedia(iMediaBaseModel);
            // ToList converts every finding before returning, so later manager changes do not
            // alter the result.
            return findingOfMedia.Select(CreateApiFinding).ToList();
        }

        private Point3D? GetFindingPosition(IFindingModel findingModel)
        {
            // Resolved from the name stored with the finding's view focus.
            var mfType = MFTypes._nameToType[findingModel.ViewFocus.LogicalViewTypeName];

            // Only the panorama, 3D perspective and planar slice views listed here yield the focus
            // point; findings from any other view get a null position.
            if (mfType is MFTypePanorama || mfType is MFTypePerspective3D || mfType is MFTypePlanarSliceAxial ||
                mfType is MFTypePlanarSliceSagittal || mfType is MFTypePlanarSliceCoronal ||
                mfType is MFTypePlanarSliceLsa || mfType is MFTypePlanarSliceTsa)
                return findingModel.ViewFocus.FocusPointPosition;
            return null;
        }
        private Api.Common.V2.Finding.Finding CreateApiFinding(IFindingModel findingModel)
        {
            var apiFinding = new Api.Common.V2.Finding.Finding(findingModel.Guid, new UserSummary(findingModel.ResponsibleDoctor),
                findingModel.Title, findingModel.Description, findingModel.CreationTimeStamp,
                GetFindingPosition(findingModel),
                findingModel.ClassicRegions);
            return apiFinding;
        }
    }
}
