/*
 * Takes a read-only snapshot of an order for API callers by copying fields from the business order
 * model at construction. Nested values are converted along the way: the state and execution mode
 * through the ToApi extensions, and the patient and media type into summary objects.
 */
using System;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools;
using Evvovik.Api.Common.V2.DomainModel;
using Evvovik.Api.Common.V2.Internal.Media;
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.Internal.DomainModel
{
    public class OrderSummary : IOrderSummary
    {
        public OrderSummary(IOrderModel that, IPatientModel patientModel)
        {
            Guid = that.Guid;
            RequestingStation = that.RequestingStation;
            CreationTimeStamp = that.CreationTimeStamp;
            ExternalOrderId = that.ExternalOrderId;
            ExternalAccessionNumber = that.ExternalAccessionNumber;
            Parent = that.Parent;
            Reason = that.Reason;
            // Throws ArgumentOutOfRangeException for an order state without an API counterpart, so
            // no summary is built for such orders.
            State = that.State.ToApi();
            // Patient details come from the separate patient model, but the pregnancy flag is read
            // from the order's own patient, so that.Patient must not be null.
            Patient = new PatientSummary(patientModel, that.Patient.IsPatientPregnant);
            OrderMediaType = new MediaDescriptorSummary(that.OrderMediaType);
            // A null execution mode becomes AutoAccept.
            ExecutionMode = that.ExecutionMode.ToApi();
        }

        public Guid Guid { get; private set; }

        public string RequestingStation { get; private set; }

        public DateTime CreationTimeStamp { get; private set; }

        public IPatientForOrderSummary Patient { get; private set; }

        public IMediaDescriptorSummary OrderMediaType { get; private set; }

        public Api.Common.V2.DomainModel.OrderExecutionMode ExecutionMode { get; private set; }

        public OrderState State { get; private set; }

        public long ExternalOrderId { get; private set; }

        public string ExternalAccessionNumber { get; private set; }

        public Guid? Parent { get; private set; }

        public string Reason { get; private set; }
    }
}
