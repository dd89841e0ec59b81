using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Viewsets
{
    /// <summary>
    /// Payload class for Viewset changed event
    /// </summary>
    public sealed class ViewsetChangedPayload
    {
        /// <summary>
        /// Immutable event payload; the values are fixed in the constructor and exposed read-only,
        /// so subscribers all see the same state.
        /// </summary>
        public Guid ViewsetScanGuid { get; }
        public int SelectedOrderPosition { get; }
        /// <summary>
        /// Indicator, if the layout should be changed as well
        /// </summary>
        public bool EnforceLayout { get; }
        /// <summary>
        /// The guid and position are stored as given; no check is made on either value here.
        /// </summary>
        public ViewsetChangedPayload(Guid viewsetScanGuid, int selectedOrderPosition, bool enforceLayout)
        {
            ViewsetScanGuid = viewsetScanGuid;
            SelectedOrderPosition = selectedOrderPosition;
            EnforceLayout = enforceLayout;
        }
    }
}
