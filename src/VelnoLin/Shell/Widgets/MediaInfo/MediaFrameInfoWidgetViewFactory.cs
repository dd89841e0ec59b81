/*
 * Builds the control and view model for a media frame info widget when given that widget's model.
 * The constructor stores the services it receives, and `WidgetCreationType` reports
 * `MediaFrameInfoWidget` as the widget type this factory handles. `Create` builds the view and its
 * view model inside a call to the UI dispatcher context, handing the stored services and the
 * widget model to the view model. Any failure, including a view that was never built, comes out as
 * one `FenterixInvalidOperationException` that wraps the cause.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.MediaInfoWidgets;
using VelnoLin.Shell.Widgets.Widget;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace VelnoLin.Shell.Widgets.MediaInfo
{
    /// <summary>
    /// Factory to create a <see cref="MediaFrameInfoWidgetView" />
    /// </summary>
    public class MediaFrameInfoWidgetViewFactory : IWidgetViewFactory
    {
        /// <summary>
        /// These fields are not used by the factory itself; `Create` passes each of them to every
        /// new view model.
        /// </summary>
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly WidgetVisualizationInfo _visualizationInfo;
        private readonly INotifyPropertyChangedTalkThroughListenerFactory _notifyPropertyChangedTalkThroughListenerFactory;
        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        private readonly ISiteManager _siteManager;
        private readonly ILoggerService _loggerService;
        private readonly IDialogService _dialogService;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly INotificationManager _notificationManager;
        private readonly INotificationSendingManager _notificationSendingManager;
        private readonly IMediaManager _mediaManager;

        /// <summary>
        /// ctor
        /// </summary>
        public MediaFrameInfoWidgetViewFactory(IUIDispatcherContext dispatcherContext,
                                               INotifyPropertyChangedTalkThroughListenerFactory notifyPropertyChangedTalkThroughListenerFactory,
                                               WidgetVisualizationInfo visualizationInfo,
                                               IMediaDescriptorNameResolver mediaDescriptorNameResolver,
                                               ISiteManager siteManager,
                                               ILoggerService loggerService,
                                               IDialogService dialogService,
                                               IFenterixEventAggregator eventAggregator,
                                               INotificationManager notificationManager,
                                               INotificationSendingManager notificationSendingManager,
                                               IMediaManager mediaManager)
        {
            // The arguments are stored as given, with no null checks, so a null service only shows
            // up later inside the view model.
            _dispatcherContext = dispatcherContext;
            _notifyPropertyChangedTalkThroughListenerFactory = notifyPropertyChangedTalkThroughListenerFactory;
            _visualizationInfo = visualizationInfo;
            _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
            _siteManager = siteManager;
            _loggerService = loggerService;
            _dialogService = dialogService;
            _eventAggregator = eventAggregator;
            _notificationManager = notificationManager;
            _notificationSendingManager = notificationSendingManager;
            _mediaManager = mediaManager;
        }

        /// <inheritdoc />
        public Type WidgetCreationType => typeof(MediaFrameInfoWidget);

        /// <inheritdoc />
        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            // The try also covers the `InvalidOperationException` thrown below, so callers only
            // ever get the wrapped exception type.
            try
            {
                // The variable is declared outside the lambda so the lambda can assign it and the
                // code after the `Invoke` call can read it.
                IWidgetView view = null;
                // The view and view model are created inside this call, and the null check below
                // relies on the lambda having run by the time `Invoke` returns.
                _dispatcherContext.Invoke(() =>
                {
                    // Each view model gets its own listener from the factory's `Create()`. The
                    // `as` cast passes null to the view model when `widgetModel` is not an
                    // `IMediaFrameInfoWidget`; it does not throw.
                    view = new MediaFrameInfoWidgetView
                    {
                        ViewModel = new MediaFrameInfoWidgetViewModel(_dispatcherContext,
                                                                      _notifyPropertyChangedTalkThroughListenerFactory.Create(),
                                                                      _visualizationInfo,
                                                                      _mediaDescriptorNameResolver,
                                                                      _siteManager,
                                                                      widgetModel as IMediaFrameInfoWidget,
                                                                      _loggerService,
                                                                      _dialogService,
                                                                      _eventAggregator,
                                                                      _notificationManager,
                                                                      _notificationSendingManager,
                                                                      _mediaManager)
                    };
                });
                // The view is still null if the lambda never ran or threw before it assigned the
                // view.
                if (view == null)
                {
                    // This exception has no message of its own; the wrapper below supplies the
                    // description.
                    throw new InvalidOperationException();
                }
                return view;
            }
            catch (Exception e)
            {
                // The original exception becomes the inner exception, so the cause of the failure
                // is kept.
                throw new FenterixInvalidOperationException("Creating the widget view failed", e);
            }
        }
    }
}
