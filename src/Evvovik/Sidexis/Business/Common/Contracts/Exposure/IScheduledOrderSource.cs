using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Exposure
{
    public interface IScheduledOrderSource : IOrderSource
    {
        /// <summary>
        /// Will be called when no exposure is about to start, and order should be executed
        /// </summary>
        /// <param name="currentPatientModel">Patient model to bind to order</param>
        /// <param name="descriptor"></param>
        /// <returns></returns>
        IAcceptedOrderSource AcceptOrder(IPatientModel currentPatientModel, IMediaBaseDescriptorModel descriptor);

        /// <summary>
        /// The source will only accept orders that are matching the given device model.
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <returns></returns>
        bool CanBeUsedWith(IDeviceModel deviceModel);
    }
}
