using VelnoLin.Business.DeviceManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Represents a workflow step to show the device selection view
    /// </summary>
    public interface IDeviceSelectionWorkflowStepContext
    {
        /// <summary>
        /// Show the device selection screen.
        /// </summary>
        void ShowDeviceSelection(DeviceSelectionPayload payload);

        /// <summary>
        /// Check if the device selection screen can be shown.
        /// </summary>
        /// <param name="payload">Payload needed to check if can be shown</param>
        /// <returns>True: The device selection can be performed; False: The device selection can not be performed.</returns>
        bool CanShowDeviceSelection(DeviceSelectionPayload payload);
    }
}
