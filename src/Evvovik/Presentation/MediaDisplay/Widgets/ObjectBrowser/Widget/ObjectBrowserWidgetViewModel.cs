/*
 * View model for the object browser widget: it exposes the current workspace's current media frame
 * as SelectedFrame, wrapped by a MediaFrameViewModelFactory. Four media display events (workspace,
 * session, current frame and frame selection changes) each trigger a full Refresh on the UI
 * thread, and the constructor runs one Refresh so the state is correct from the start. Refresh
 * reads the session manager's current session and workspace each time rather than keeping them.
 */
using System.ComponentModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.MediaFrames;
using MediaDisplayEvents = VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Widget
{
    internal class ObjectBrowserWidgetViewModel : ViewModelBase, IWidgetViewModel
    {
        #region fields

        private readonly Business.MediaDisplay.Widgets.ObjectBrowserWidget _widgetModel;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IWidgetCategoryViewModelFactory _widgetCategoryViewModelFactory;
        private readonly MediaFrameViewModelFactory _mediaFrameViewModelFactory;
        /// <summary>
        /// Backing field for SelectedFrame; null whenever there is no session, no workspace, or the
        /// current frame is not among the workspace's frames.
        /// </summary>
        private ObjectBrowserMediaFrameViewModel _selectedFrame;

        #endregion

        #region constructors

        public ObjectBrowserWidgetViewModel(Business.MediaDisplay.Widgets.ObjectBrowserWidget widgetModel, IFenterixEventAggregator eventAggregator, IMediaSessionManager mediaSessionManager, IWidgetCategoryViewModelFactory widgetCategoryViewModelFactory, IUIDispatcherContext uiDispatcher)
        {
            Id = widgetModel.Id;
            _widgetModel = widgetModel;
            _mediaSessionManager = mediaSessionManager;
            _widgetCategoryViewModelFactory = widgetCategoryViewModelFactory;
            // The frame view model factory is private to this instance, built from the same
            // session manager and UI dispatcher.
            _mediaFrameViewModelFactory = new MediaFrameViewModelFactory(_mediaSessionManager, uiDispatcher);

            Category = _widgetCategoryViewModelFactory.Create(WidgetCategories.Context, Evvovik.MediaDisplay.Resources.Properties.Resources.ObjectBrowser);
            PresentationSize = WidgetPresentationSize.Big;

            // All four subscriptions use the UI thread because Refresh raises PropertyChanged on a
            // bound property.
            eventAggregator.GetEvent<MediaDisplayEvents.CurrentMediaWorkspaceChangedEvent>().Subscribe(c => Refresh(), FenterixThreadOption.UIThread);
            eventAggregator.GetEvent<MediaDisplayEvents.CurrentMediaSessionChangedEvent>().Subscribe(c => Refresh(), FenterixThreadOption.UIThread); 
            eventAggregator.GetEvent<MediaDisplayEvents.CurrentMediaFrameChangedEvent>().Subscribe(c => Refresh(), FenterixThreadOption.UIThread);
            eventAggregator.GetEvent<MediaDisplayEvents.SelectedMediaFramesChangedEvent>().Subscribe(c => Refresh(), FenterixThreadOption.UIThread);

            Refresh();
        }

        #endregion

        #region properties 

        public IWidgetModel Model
        {
            get { return _widgetModel; }
        }

        public bool IsEnabled
        {
            // Worked out on every read from the model's context; no change notification for it is
            // raised here.
            get { return _widgetModel.IsReadyForContext(_widgetModel.Context); }
        }

        public WidgetCategoryViewModel Category { get; private set; }
        public WidgetPresentationSize PresentationSize { get; private set; }
        public string Id { get; private set; }
        /// <summary>
        /// Group and HighLightWhenDisabled are never assigned, so they stay null and false.
        /// </summary>
        public string Group { get; private set; }
        public bool HighLightWhenDisabled { get; private set; }
        
        public ObjectBrowserMediaFrameViewModel SelectedFrame
        {
            get
            {
                return _selectedFrame;
            }
            set
            {
                // No equality check is made, so PropertyChanged is raised on every assignment,
                // including null to null.
                _selectedFrame = value;
                RaisePropertyChanged(() => SelectedFrame);
            }
        }

        #endregion

        #region private functions 

        private void Refresh()
        {
            // The selection is cleared first so that an early return below leaves it null instead
            // of showing a frame from an earlier session or workspace.
            SelectedFrame = null;

            var mediaSession = _mediaSessionManager.CurrentMediaSession;
            
            if (mediaSession == null)
                return;

            var mediaWorkspace = mediaSession.CurrentMediaWorkspace;
            
            if(mediaWorkspace == null)
                return;

            // Frames are ordered by media root creation time (DateTime.MinValue when there is no
            // root), then by title, then by Guid, and the first frame equal to CurrentMediaFrame
            // is taken. For example, with frames A (no root) and B, and B current, B is found and
            // wrapped; if the current frame is not in MediaFrames, the result is null.
            var selectedFrame =
               mediaWorkspace.MediaFrames.OrderBy(it => it.MediaRoot == null ? System.DateTime.MinValue : it.MediaRoot.CreationTimeStamp).ThenBy(it => it.GetTitle()).ThenBy(it => it.Guid).FirstOrDefault(x => mediaWorkspace.CurrentMediaFrame == x);

            ObjectBrowserMediaFrameViewModel result = null;
            if (selectedFrame != null)
            {
                result = _mediaFrameViewModelFactory.ToViewModel(selectedFrame);
            }

            SelectedFrame = result;
        }

        #endregion

    }
}
