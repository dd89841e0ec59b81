using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.OrderManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Represents a workflow step to show the acquisition view
    /// </summary>
    public interface IIndicationWorkflowStepContext
    {
        /// <summary>
        /// Show the acquisition screen.
        /// </summary>
        /// <param name="selectedDeviceModel">The device to use for the acquisition</param>
        /// <param name="selectedOrderModel">The order to label the taken acquisition</param>
        /// <param name="autoAccept">auto accepts the Ostill image or shows review</param>
        void ShowAcquisitionView(IDeviceModel selectedDeviceModel, IScheduledOrderSource selectedOrderModel, bool autoAccept);

        /// <summary>
        /// Check if the acquisition screen can be shown.
        /// </summary>
        /// <param name="selectedDeviceModel">Device needed to check if can be shown</param>
        /// <param name="selectedOrderModel">Order needed to check if can be shown</param>
        /// <returns>True: The acquisition can be performed; False: The acquisition can not be performed.</returns>
        bool CanShowAcquisitionView(IDeviceModel selectedDeviceModel, IScheduledOrderSource selectedOrderModel);
    }
}
