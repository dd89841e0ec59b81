/*
 * Keeps one object browser view per lightdesk workspace, so returning to a lightdesk shows the
 * same view and view model again. Entries live in a list matched by workspace reference, and the
 * list is emptied whenever a patient registration change is published. Without a current session,
 * or when the current workspace is not a lightdesk, every call builds a new view that is not
 * cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Business.MediaDisplay.Contracts;
using Evvovik.Business.MediaDisplay.Widgets;
using VelnoLin.Tools.Extensions.Events.Contracts; 

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Widget
{
    public class ViewCachingStrategy
    {
        #region fields 

        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IWidgetCategoryViewModelFactory _widgetCategoryViewModelFactory;
        private readonly IUIDispatcherContext _uiDispatcher;
        /// <summary>
        /// Grows by one entry for each lightdesk seen since the last patient registration change;
        /// nothing removes single entries.
        /// </summary>
        private readonly List<ViewCacheElement> _views = new List<ViewCacheElement>();
        #endregion

        #region constructors

        public ViewCachingStrategy(IFenterixEventAggregator eventAggregator, IMediaSessionManager mediaSessionManager, IWidgetCategoryViewModelFactory widgetCategoryViewModelFactory, IUIDispatcherContext uiDispatcher)
        {
            _eventAggregator = eventAggregator;
            _mediaSessionManager = mediaSessionManager;
            _widgetCategoryViewModelFactory = widgetCategoryViewModelFactory;
            _uiDispatcher = uiDispatcher;

            // The clear runs on the publisher's thread, and the list has no lock, so it relies on
            // being used from one thread at a time.
            _eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(i => _views.Clear(), VelnoLin.Tools.Extensions.Events.Contracts.FenterixThreadOption.PublisherThread); 
        } 

        #endregion

        #region public functions

        public IWidgetView GetViewForCurrentContext(ObjectBrowserWidget widget)
        {
            // The factory is deferred so that a view model, which subscribes to events as soon as
            // it is built, is created only when no cached view can be used.
            Func<IWidgetView> viewFactory = () => new ObjectBrowserWidgetView(new ObjectBrowserWidgetViewModel(widget, _eventAggregator, _mediaSessionManager, _widgetCategoryViewModelFactory, _uiDispatcher)); 

            // Null is given as the fallback, and the as cast also gives null for workspaces that
            // are not lightdesks; both cases lead to the uncached path.
            var currentLightdesk = _mediaSessionManager.CurrentMediaSession.GetValueOrDefault(i => i.CurrentMediaWorkspace as ILightDeskWorkspaceModel, null);
            
            if (currentLightdesk == null)
            {
                return viewFactory();
            }

            // Interface == compares references, so only the very same workspace instance matches
            // an entry.
            var element = _views.FirstOrDefault(it => it.WorkspaceModel == currentLightdesk);
            
            var view = element != null ? element.View : null;
            
            if (view == null)
            {
                view = viewFactory();
                // A new view is cached under the current lightdesk, so a later call for the same
                // instance returns it.
                _views.Add(new ViewCacheElement(currentLightdesk, view));
            }

            return view;
        }
        #endregion
    }
}
