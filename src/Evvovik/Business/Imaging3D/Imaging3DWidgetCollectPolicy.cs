/*
 * Sets up the media workspace widget collect policy for the 3D imaging workspace with one
 * registration category, the Imaging3D toolbar category; the other dependencies go unchanged to
 * the base class, which holds all logic.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts;

namespace Evvovik.Business.Imaging3D
{
    public class Imaging3DWidgetCollectPolicy : MediaWorkspaceWidgetCollectPolicy<Imaging3DWorkspace>
    {
        public Imaging3DWidgetCollectPolicy(IFenterixEventAggregator eventAggregator, IWidgetCatalog widgetCatalog, IMediaSessionManager mediaSessionManager)
            : base(new List<IRegistrationCategory> { ToolbarRegistrationCategory.Imaging3D }, eventAggregator, widgetCatalog, mediaSessionManager)
        {
        }
    }
}
