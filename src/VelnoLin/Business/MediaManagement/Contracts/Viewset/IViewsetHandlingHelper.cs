/*
 * Creates a viewbox order under a parent order for a patient, from a viewbox media descriptor
 * logical name and anatomic regions.
 */
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Viewset
{
    public interface IViewsetHandlingHelper
    {
        IOrderModel CreateViewboxOrder(IOrderModel parentOrder, string viewboxMediaDescriptorLogicalName, IEnumerable<IAnatomicRegion> anatomicRegions, IPatientModel patient);
    }
}
