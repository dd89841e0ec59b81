/*
 * Specializes the generic media workspace widget collect policy for MediaCompareModel. The
 * constructor builds a one-item category list holding only the MediaCompare toolbar category. It
 * hands that list to the base class together with the event aggregator, widget catalog and session
 * manager.
 */
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Sidexis.Business.Common;
using System.Collections.Generic;
using CommonContracts = Evvovik.Sidexis.Business.Common.Contracts;

namespace Evvovik.Business.MediaCompare
{
    public class MediaCompareWidgetCollectPolicy : MediaWorkspaceWidgetCollectPolicy<MediaCompareModel>
    {
        public MediaCompareWidgetCollectPolicy(
            IFenterixEventAggregator eventAggregator, 
            IWidgetCatalog widgetCatalog, 
            IMediaSessionManager mediaSessionManager)
            : base(
                new List<IRegistrationCategory> 
                { 
                    CommonContracts.ToolbarRegistrationCategory.MediaCompare 
                }, 
                eventAggregator, 
                widgetCatalog, 
                mediaSessionManager)
        {
        }
    }
}
