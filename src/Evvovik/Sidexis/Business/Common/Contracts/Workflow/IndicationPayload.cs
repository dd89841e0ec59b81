/*
 * Payload for showing an acquisition view that holds a device, a scheduled order source and an
 * auto-accept flag; the device and flag can be changed later, but the order is set only in the
 * constructor.
 */
using VelnoLin.Business.DeviceManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class IndicationPayload
    {
        public IndicationPayload(IDeviceModel deviceModel, IScheduledOrderSource orderModel, bool autoAccept)
        {
            DeviceModel = deviceModel;
            OrderModel = orderModel;
            AutoAccept = autoAccept;
        }

        public IDeviceModel DeviceModel { get; set; }
        public IScheduledOrderSource OrderModel { get;  private set; }
        public bool AutoAccept { get; set; }
    }
}
