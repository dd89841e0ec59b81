/*
 * Immutable payload for the FMX continue-or-retake steps that holds the selected device, the
 * ambient order source, the viewset scan and a position within the order.
 */
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class FmxContinueOrRetakePayload
    {
        public FmxContinueOrRetakePayload(IDeviceModel selectedDevice, IAmbientOrderSource ambientOrderSource, IScanModel viewsetScan, int orderPosition)
        {
            // Only the order source and the scan are asserted; the selected device may be null,
            // and the position is not checked against any range.
            Assertion.NotNull(ambientOrderSource, () => ambientOrderSource);
            Assertion.NotNull(viewsetScan, () => viewsetScan);

            SelectedDevice = selectedDevice;
            AmbientOrderSource = ambientOrderSource;
            ViewsetScan = viewsetScan;
            OrderPosition = orderPosition;
        }

        public IDeviceModel SelectedDevice { get; }
        public IScanModel ViewsetScan { get; }
        public IAmbientOrderSource AmbientOrderSource { get; }
        public int OrderPosition { get; }
    }
}
