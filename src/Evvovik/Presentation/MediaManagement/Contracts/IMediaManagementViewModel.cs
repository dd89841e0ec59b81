/*
 * Media management view model contract: catalog behavior over IMediaManagementModel plus two-phase
 * initialization, exposing child view models, dental chart notation flags and display toggles.
 */
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Controls.OpenMedia;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Presentation.MediaManagement.Contracts
{
    public interface IMediaManagementViewModel : IMediaCatalogViewModelBase<IMediaManagementModel>, ITwoPhaseInitializable
    {
        OpenMediaViewModel OpenMediaViewModel { get; }
        System.Boolean IsDentalChartFDI { get; }
        System.Boolean IsDentalChartADA { get; }
        bool ShowPatientSessions { get; set; }
        bool IsVisible { get; set; }

        /// <summary>
        /// Resets the selection in the media management window.
        /// </summary>
        void ResetMediaSelection();

        /// <summary>
        /// Asks the view model to announce that the open button text has changed.
        /// </summary>
        void RaiseChangeOpenButtonText();
        ITimelineViewModel TimelineViewModel { get; }
    }
}
