using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// Interface for <see cref="IDeviceModel"/>s that implement advanced 
    /// functions necessary (for example) for the FMX.
    /// </summary>
    public interface IDeviceModelEx : IDeviceModel
    {
        /// <summary>
        /// Do an acquisition, then call other methods.
        /// </summary>
        /// <param name="orderModel">The order to be acquired.</param>
        /// <param name="patientModel">The patient for which the order is.</param>
        /// <param name="finishAction">Called when the acquisition has completed.</param>
        /// <param name="cancelAction">Called when the user cancels the acquisition.</param>
        /// <param name="isFmx">Whether this is an FMX acquisition session.</param>
        void DoScanWithCallbacks(OrderManagement.Contracts.IOrderModel orderModel, PatientManagement.Contracts.IPatientModel patientModel,
            FinishCallback finishAction, CancelCallback cancelAction, bool isFmx);
    }
}
