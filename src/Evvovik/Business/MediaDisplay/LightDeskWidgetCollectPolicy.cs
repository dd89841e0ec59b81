namespace Evvovik.Business.MediaDisplay
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Shell.Widgets.Contracts;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using Evvovik.Sidexis.Business.Common;
    using Evvovik.Sidexis.Business.Common.Contracts;
    using System.Collections.Generic;

    /// <summary>
    /// Class used to collect widgets suitable for the lightdesk toolbar.
    /// </summary>
    public class LightDeskWidgetCollectPolicy : MediaWorkspaceWidgetCollectPolicy<LightDeskWorkspaceModel>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LightDeskWidgetCollectPolicy"/> class.
        /// </summary>
        public LightDeskWidgetCollectPolicy(
            IFenterixEventAggregator eventAggregator,
            IWidgetCatalog widgetCatalog,
            IMediaSessionManager mediaSessionManager)
        : base(new List<IRegistrationCategory> { ToolbarRegistrationCategory.LightDesk }, eventAggregator, widgetCatalog, mediaSessionManager) {}

        #endregion
    }
}
