/*
 * Wraps a scheduled order source as a workflow payload; the source can be replaced after
 * construction.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class DeviceSelectionPayload
    {
        public IScheduledOrderSource OrderSource { get; set; }

        public DeviceSelectionPayload(IScheduledOrderSource orderSource)
        {
            OrderSource = orderSource;
        }
    }
}
