/*
 * Backs the media management screen, where the user picks media or saved sessions on a timeline
 * and opens them in a workspace. The view model wraps an IMediaManagementModel and a
 * TimelineViewModel, and ShowPatientSessions switches every label, icon and open-button rule
 * between media view and session view. Selection changes on the timeline are passed on to the
 * model, and model events trigger RaiseChangeOpenButtonText so that the bindings recompute.
 * GetReadyForUsage must run once before timeline selection changes are handled, and ModelChanged
 * swaps the event handlers and the OpenMediaViewModel whenever the model is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Models;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Tools.Base;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Business.MediaManagement;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.MediaManagement.Resources.Properties;
using Evvovik.Presentation.MediaManagement.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;

namespace Evvovik.Presentation.MediaManagement
{
    public sealed class MediaManagementViewModel : MediaCatalogViewModelBase<IMediaManagementModel>, IMediaManagementViewModel, ITwoPhaseInitializable
    {
        /// <summary>
        /// Guards _isReadyForUsage, so the check-and-set in GetReadyForUsage and the read in
        /// IsReadyForUsage cannot interleave.
        /// </summary>
        private readonly object _lock = new object();

        private readonly IUiResourceRegistrar _uiResourceRegistrar;
        private readonly ISiteManager _siteManager;
        private readonly IFenterixUICommand _openPatientSelectionWorkspaceCommand;

        private bool _isReadyForUsage;
        private bool _showPatientSessions;
        private bool _openButtonEnabled;
        private bool _openChooseButtonEnabled;
        /// <summary>
        /// The getter of OpenButtonText never reads this field; the text shown is always computed.
        /// </summary>
        private string _openButtonText = "...";
        private Dictionary<string, string> _localizedSortItems;
        private string _selectedSortItem;

        private const string LAST_MODIFIED = "LastChanged";
        private const string CREATION_TIME = "CreationTime";

        public string HeadlineText
        {
            get
            {
                return ShowPatientSessions
                    ? Resources.Headline_SessionView
                    : Resources.Headline_MediaView;
            }
        }

        /// <summary>
        /// Opens the current selection; it can execute only when CanOpenSuitableWorkspace allows
        /// it.
        /// </summary>
        public FenterixUICommand MediaOpenCommand { get; }
        public FenterixUICommand SwitchPatientSessionViewCommand { get; }

        public BitmapImage SwitchIconImage
        {
            get
            {
                return CreateGoToSessionsIcon(ShowPatientSessions);
            }
        }

        public string SwitchLabel
        {
            get
            {
                return ShowPatientSessions
                    ? Resources.Label_SwitchToTimeLine
                    : Resources.Label_SwitchToSession;
            }
        }

        public string SwitchButtonTooltip
        {
            get
            {
                return ShowPatientSessions
                    ? Resources.TimelineSwitchToMedia_Tooltip
                    : Resources.TimelineSwitchToSessions_Tooltip;
            }
        }

        /// <summary>
        /// In session view the text is fixed. Before a model exists there is no OpenMediaViewModel,
        /// so a placeholder is shown. Otherwise the text is the name of the first default workspace
        /// across all phases, or empty when there is none.
        /// </summary>
        public string OpenButtonText
        {
            get
            {
                if (ShowPatientSessions)
                {
                    return Resources.OpenSessionShortText;
                }

                if (OpenMediaViewModel == null)
                    return "...";

                var defaultWorkspace = GetDefaultWorkspace();
                return defaultWorkspace == null ? string.Empty : defaultWorkspace.Name;
            }
            set { CompareSetRaiseProperty(ref _openButtonText, value, () => OpenButtonText); }
        }

        public Uri OpenButtonIcon
        {
            get
            {
                if (OpenMediaViewModel == null)
                    return null;

                var defaultWorkspace = GetDefaultWorkspace();
                // new Uri on a plain string accepts only an absolute URI, so the icon key must be
                // in that form or this getter throws.
                return defaultWorkspace != null ? new Uri(defaultWorkspace.IconResourceKey) : null;
            }
        }

        public ICommand OpenPatientSelectionWorkspaceCommand
        {
            get { return _openPatientSelectionWorkspaceCommand; }
        }

		public OpenMediaViewModel OpenMediaViewModel { get; private set; }

        public bool IsDentalChartFDI
        {
            get
            {
                return _siteManager.IsDentalChartFDI;
            }
        }

        public bool IsDentalChartADA
        {
            get
            {
                return _siteManager.IsDentalChartADA;
            }
        }

        /// <summary>
        /// Stays false in session view whatever is selected. In media view it uses the same test as
        /// the open button.
        /// </summary>
        public bool OpenChooseButtonEnabled
        {
            get
            {
                if (ShowPatientSessions)
                {
                    return false;
                }
                return IsOpenButtonEnabled();
            }

            set
            {
                CompareSetRaiseProperty(ref _openChooseButtonEnabled, value, () => OpenChooseButtonEnabled);
            }
        }

        /// <summary>
        /// In session view one selected session is enough. In media view a selected medium and a
        /// preferred suitable workspace are needed. Both setters only store a value, because the
        /// getters recompute it.
        /// </summary>
        public bool OpenButtonEnabled
        {
            get
            {
                if (ShowPatientSessions)
                {
                    return TimelineViewModel.TimelineSessionViewModel.SelectedItems.Any();
                }

                return IsOpenButtonEnabled();
            }

            set
            {
                CompareSetRaiseProperty(ref _openButtonEnabled, value, () => OpenButtonEnabled);
            }
        }

        public IFenterixFeatureInfo FeatureInfo { get; }
        public IMediaSessionPersistenceGateway MediaSessionPersistenceGateway { get; }
        public IMediaSessionManager MediaSessionManager { get; }

        public IMediaSessionIconRegistrar MediaSessionIconRegistrar { get; }

        /// <summary>
        /// Built on first read. The keys are localized labels for the view and the values are the
        /// fixed sort keys. Add throws if both resource labels are the same text.
        /// </summary>
        public Dictionary<string, string> LocalizedSortItems
        {
            get
            {
                if (_localizedSortItems == null)
                {
                    _localizedSortItems = new Dictionary<string, string>();
                    _localizedSortItems.Add(Resources.Label_SortCreated, CREATION_TIME);
                    _localizedSortItems.Add(Resources.Label_SortLastModified, LAST_MODIFIED);
                }

                return _localizedSortItems;
            }
        }


        public string SelectedSortItem
        {
            get
            {
                // An unset or blank selection falls back to last-modified sorting, so the first
                // read never returns null.
                if (_selectedSortItem.IsNullOrWhiteSpace())
                {
                    _selectedSortItem = LAST_MODIFIED;
                }

                return _selectedSortItem;
            }
            set
            {
                CompareSetRaiseProperty(ref _selectedSortItem, value, () => SelectedSortItem);
                // Runs even when the value is unchanged. "LastChanged" sets the timeline flag to
                // true, while "CreationTime" or any other string sets it to false.
                TimelineViewModel.TimelineSessionViewModel.IsSortByLastModified = value == LAST_MODIFIED;
            }
        }

        public MediaManagementViewModel(
            IUiResourceRegistrar uiResourceRegistrar,
            IFenterixEventAggregator eventAggregator,
            IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
            IMediaSessionPersistenceGateway mediaSessionPersistenceGateway,
            IMediaSessionManager mediaSessionManager,
            IMediaSessionIconRegistrar mediaSessionIconRegistrar,
            IFenterixFeatureInfo featureInfo,
            TimelineViewModel timelineViewModel,
            ISiteManager siteManager,
            IUIDispatcherContext dispatcherContext)
            : base(eventAggregator, mediaSummaryContainerBuilder, timelineViewModel, dispatcherContext)
        {
            MediaSessionIconRegistrar = mediaSessionIconRegistrar;
            MediaSessionPersistenceGateway = mediaSessionPersistenceGateway;
            MediaSessionManager = mediaSessionManager;
            FeatureInfo = featureInfo;
            _siteManager = siteManager;
            _uiResourceRegistrar = uiResourceRegistrar;
            // Patient selection can always be opened, but OnSelectedItemsChanged still raises
            // CanExecuteChanged for it.
            _openPatientSelectionWorkspaceCommand = new FenterixUICommand(o => Model.OpenPatientSelectionWorkspace(), e => true);
            MediaOpenCommand = new FenterixUICommand(OpenSuitableWorkspace, CanOpenSuitableWorkspace);
            SwitchPatientSessionViewCommand = new FenterixUICommand(SwitchPatientSessionView, CanExecuteSwitchPatientSessionView);
        }

        /// <summary>
        /// Makes a new image on every call, so each read of SwitchIconImage returns a new object.
        /// true picks the first resource path and false picks the second.
        /// </summary>
        private static BitmapImage CreateGoToSessionsIcon(bool isSessionIcon)
        {
            BitmapImage mediaSwitchIcon = new BitmapImage();
            if (isSessionIcon)
            {
                // A BitmapImage reads its UriSource only between BeginInit and EndInit, so the
                // source must be set inside that pair.
                mediaSwitchIcon.BeginInit();
                mediaSwitchIcon.UriSource = new Uri("pack://application:,,,/Fenterix;component/Evvovik.Presentation.MediaManagementModule/Resources/IconSwitchtoTimelineMedia.png");
                mediaSwitchIcon.EndInit();
            }
            else
            {
                mediaSwitchIcon.BeginInit();
                mediaSwitchIcon.UriSource = new Uri("pack://application:,,,/Fenterix;component/Evvovik.Presentation.MediaManagementModule/Resources/IconSwitchtoTimelineSession.png");
                mediaSwitchIcon.EndInit();
            }

            return mediaSwitchIcon;
        }

        public override void MediaRegister(object sender, FenterixValueEventArgs<IMediaSummaryContainer> args)
        {
            // A registration without a container is ignored instead of being passed to the model.
            if (args.Value == null)
            {
                return;
            }

            Model.DisplayMedia(args.Value.AsEnumerable());
        }

        internal override void OnSelectedItemsChanged()
        {
            base.OnSelectedItemsChanged();
            _openPatientSelectionWorkspaceCommand.RaiseCanExecuteChanged();
            MediaOpenCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Unhooks the old model before hooking the new one, so a replaced model no longer drives
        /// this view model. OpenMediaViewModel is rebuilt from the new model's OpenMediaModel and
        /// announced, because the open-button getters depend on it.
        /// </summary>
        protected override void ModelChanged(IMediaManagementModel oldModel, IMediaManagementModel newModel)
        {
            base.ModelChanged(oldModel, newModel);

            if (oldModel != null)
            {
                oldModel.SelectedMediaModelsChanged -= ModelOnSelectedMediaModelsChanged;
                oldModel.SelectedMediaModelsStateReseted -= OldModelOnSelectedMediaModelsStateReseted;
                OpenMediaViewModel = null;
                RaisePropertyChanged(() => OpenMediaViewModel);
            }

            if (newModel == null)
                return;

            newModel.SelectedMediaModelsChanged += ModelOnSelectedMediaModelsChanged;
            newModel.SelectedMediaModelsStateReseted += OldModelOnSelectedMediaModelsStateReseted;
            OpenMediaViewModel = new OpenMediaViewModel(newModel.OpenMediaModel, _uiResourceRegistrar);
            RaisePropertyChanged(() => OpenMediaViewModel);
        }

        private bool IsOpenButtonEnabled()
        {
            // Asks WPF to query CanExecute again on commands that use CommandManager, since this
            // check runs whenever the button state is read.
            CommandManager.InvalidateRequerySuggested();

            return Model != null
              && Model.SelectedMediaModels.Any()
              && Model.OpenMediaModel.SuitableNewWorkspaces.Any()
              && Model.OpenMediaModel.SuitableNewWorkspaces.Any(i => i.IsPrefered);
        }


        private void OldModelOnSelectedMediaModelsStateReseted()
        {
            RaiseChangeOpenButtonText();
        }

        private void ModelOnSelectedMediaModelsChanged()
        {
            RaiseChangeOpenButtonText();
        }

        /// <summary>
        /// Ignored in session view. In media view the whole current selection, and not only the
        /// changed items, is sent to the model. Each item must be a TimelineMediaItemViewModel or
        /// the cast throws.
        /// </summary>
        private void SelectedMediaItemsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            if (TimelineViewModel.ShowsPatientSessions)
            {
                return;
            }

            Model.SelectMedia(
                TimelineViewModel.Current.SelectedItems.Select(ti => ((TimelineMediaItemViewModel)ti).ToMediaSummary()));
        }

        /// <summary>
        /// Only session-view selection changes refresh the button state here, because media-view
        /// changes reach the model instead.
        /// </summary>
        private void SelectedSessionItemsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            if (!TimelineViewModel.ShowsPatientSessions)
            {
                return;
            }

            RaiseChangeOpenButtonText();
        }

        /// <summary>
        /// Both views need a model and at least one selected timeline item. Media view also needs a
        /// preferred suitable workspace, while session view does not. For example, two selected
        /// sessions are enough, but two media with no preferred workspace are not.
        /// </summary>
        private bool CanOpenSuitableWorkspace(object param)
        {
            return Model != null
                && TimelineViewModel.Current.SelectedItems != null
                && TimelineViewModel.Current.SelectedItems.Any()
                && (ShowPatientSessions || Model.OpenMediaModel.SuitableNewWorkspaces.Any(i => i.IsPrefered));
        }

        private WorkspaceViewModel GetDefaultWorkspace()
        {
            // Throws if OpenMediaViewModel is null, so callers check it before calling.
            return OpenMediaViewModel.Phases.SelectMany(p => p.NewWorkspaces).FirstOrDefault(it => it.IsDefault);
        }

        /// <summary>
        /// A session is restored from the timeline, while media are opened by the model. In both
        /// cases a selection reset is requested afterwards.
        /// </summary>
        private void OpenSuitableWorkspace(object param)
        {
            if (ShowPatientSessions)
            {
                TimelineViewModel.TimelineSessionViewModel.RestoreSelectedSession();
            }
            else
            {
                Model.OpenSuitableWorkspace();
            }
            OnResetSelectionRequired();
        }

        private bool CanExecuteSwitchPatientSessionView(object arg)
        {
            return IsVisible && TimelineViewModel.CanSwitchToSessionView();
        }

        private void SwitchPatientSessionView(object param)
        {
            TimelineViewModel.SwitchPatientSessionView();
        }

        private void OnRequestMediaManagementViewAction()
        {
            // Casts the model to the concrete MediaManagementModel to reach its view, so any other
            // IMediaManagementModel implementation makes this throw.
            TimelineViewModel.MediaManagementView = ((MediaManagementModel)(object)Model).MediaManagementView;
        }

        public bool ShowPatientSessions
        {
            get { return _showPatientSessions; }
            // Stores the value with no equality check and always raises the four view-dependent
            // labels. The open-button properties are not raised here.
            set
            {
                _showPatientSessions = value;
                RaisePropertyChanged(() => HeadlineText);
                RaisePropertyChanged(() => SwitchIconImage);
                RaisePropertyChanged(() => SwitchLabel);
                RaisePropertyChanged(() => SwitchButtonTooltip);
            }
        }

        public bool IsVisible { get; set; }

        Evvovik.Sidexis.Presentation.Common.Contracts.ITimelineViewModel IMediaManagementViewModel.TimelineViewModel => TimelineViewModel;

        /// <summary>
        /// Clears the model's selection and then refreshes the open button, whose state depends on
        /// that selection.
        /// </summary>
        public void ResetMediaSelection()
        {
            Model.DeselectAllMedia();
            RaiseChangeOpenButtonText();
        }
        
        /// <summary>
        /// Raises all four open-button properties together, because each getter depends on the same
        /// model and view state.
        /// </summary>
        public void RaiseChangeOpenButtonText()
        {
            RaisePropertyChanged(()=>OpenButtonEnabled);
            RaisePropertyChanged(()=>OpenChooseButtonEnabled);
            RaisePropertyChanged(() => OpenButtonText);
            RaisePropertyChanged(() => OpenButtonIcon);
        }

        public bool IsReadyForUsage
        {
            get
            {
                lock (_lock)
                {
                    return _isReadyForUsage;
                }
            }
        }

        /// <summary>
        /// Only the first call sets the flag and subscribes. Later calls return at once, which
        /// avoids a second subscription that would run each handler twice. The subscriptions happen
        /// after the lock is released. The context is unused, and null is returned in both cases.
        /// </summary>
        public object GetReadyForUsage(object context)
        {
            lock (_lock)
            {
                if (_isReadyForUsage)
                {
                    return null;
                }

                _isReadyForUsage = true;
            }
            TimelineViewModel.TimelineMediaViewModel.SelectedItems.CollectionChanged += SelectedMediaItemsOnCollectionChanged;

            TimelineViewModel.TimelineSessionViewModel.SelectedItems.CollectionChanged += SelectedSessionItemsOnCollectionChanged;

            TimelineViewModel.RequestMediaManagementViewAction += OnRequestMediaManagementViewAction;

            RaisePropertyChanged(() => IsReadyForUsage);
            return null;
        }
    }
}
