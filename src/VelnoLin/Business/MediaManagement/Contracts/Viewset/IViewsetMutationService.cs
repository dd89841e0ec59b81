/*
 * Changes viewset scans. It updates a scan to new viewset data, optionally adapting the anatomic
 * regions of swapped images, and deletes a viewset instance. It also asserts the preconditions for
 * a static update of a patient's viewboxes.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;

namespace VelnoLin.Business.MediaManagement.Contracts.Viewset
{
    public interface IViewsetMutationService
    {
        void UpdateViewset(IScanModel viewsetScan, ViewsetDto newViewsetDto, bool adaptAnatomicRegionsOfSwappedImages);
        void DeleteViewsetInstance(IScanModel viewsetScan);
        void AssertStaticViewsetUpdatePreconditions(IReadOnlyCollection<ViewBoxDto> viewboxes, Guid patientGuid);
    }
}
