/*
 * Builds a child order for a viewbox from an existing parent order. The descriptor manager
 * resolves the viewbox media descriptor by logical name, and the order manager creates an
 * immediate-execution order for the patient from it. The method then copies pregnancy data,
 * identifiers, reason, doctor, radiology tech and requesting station from the parent and appends
 * the given anatomic regions.
 */
namespace VelnoLin.Business.MediaManagement.Viewset
{
    using System.Collections.Generic;
    using VelnoLin.Business.MediaManagement.Contracts.Viewset;
    using VelnoLin.Business.Model.Contracts;
    using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
    using VelnoLin.Business.Model.AnatomicRegion;
    using VelnoLin.Business.OrderManagement.Contracts;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Order;
    using OrderExecutionMode = VelnoLin.Tools.Order.OrderExecutionMode;

    public class ViewsetHandlingHelper : IViewsetHandlingHelper
    {
        private IMediaBaseDescriptorManager? _mediaBaseDescriptorManager;
        private IOrderManager? _orderManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewsetHandlingHelper"/> class.
        /// </summary>
        /// <param name="mediaBaseDescriptorManager">The media base descriptor manager.</param>
        public ViewsetHandlingHelper(IMediaBaseDescriptorManager mediaBaseDescriptorManager,
            IOrderManager orderManager)
        {
            this._mediaBaseDescriptorManager = mediaBaseDescriptorManager;
            this._orderManager = orderManager;
        }

        /// <inheritdoc />
        public IOrderModel CreateViewboxOrder(IOrderModel parentOrder,  string viewboxMediaDescriptorLogicalName, IEnumerable<IAnatomicRegion> anatomicRegions, IPatientModel patient)
        {
            // The logical name chooses which media descriptor the new order is built from.
            var viewboxMediaDescriptor = this._mediaBaseDescriptorManager.GetByLogicalName(viewboxMediaDescriptorLogicalName);

            var newOrder = this._orderManager.CreateOrderModel(patient, viewboxMediaDescriptor!, OrderExecutionMode.Immediate);
            // Pregnancy details are edited on the new order's patient and written back through the
            // Patient setter. This way the order receives the changed values even if the getter
            // hands out a copy.
            var patientSnapshot = newOrder.Patient;

            // add some additional info based on the parent order
            patientSnapshot.IsPatientPregnant = parentOrder.Patient.IsPatientPregnant;
            patientSnapshot.WeekOfPregnancy = parentOrder.Patient.WeekOfPregnancy;
            newOrder.Patient = patientSnapshot;

            // take over order properties
            newOrder.Parent = parentOrder.Guid;
            // The scan mode is always set here and never taken from the parent.
            newOrder.ScanMode = ScanMode.ByOisGeneratedMedia;
            newOrder.Reason = parentOrder.Reason;

            // A null doctor on the parent leaves whatever value the order manager gave the new
            // order.
            if (parentOrder.IndicatingDoctor != null)
            {
                newOrder.IndicatingDoctor = parentOrder.IndicatingDoctor;
            }

            // This is a direct cast, so a parent order that does not implement
            // IAccessRadiologyTech throws InvalidCastException. The new order is cast the same way
            // below.
            var parentOrderIdentifiesRadiologyTech = (IAccessRadiologyTech)parentOrder;

            if (parentOrderIdentifiesRadiologyTech.RadiologyTech != null)
            {
                ((IAccessRadiologyTech)newOrder).RadiologyTech = parentOrderIdentifiesRadiologyTech.RadiologyTech;
            }

            newOrder.ExternalOrderId = parentOrder.ExternalOrderId;
            newOrder.ExternalAccessionNumber = parentOrder.ExternalAccessionNumber;
            newOrder.RequestingStation = parentOrder.RequestingStation;

            // The converted regions are appended to any the new order already holds rather than
            // replacing them.
            newOrder.ClassicRegions.AddRange(anatomicRegions.ToClassicRegionCollection());

            return newOrder;
        }
    }
}
