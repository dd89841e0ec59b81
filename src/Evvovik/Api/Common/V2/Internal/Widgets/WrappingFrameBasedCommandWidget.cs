/*
 * Bridges an API widget to the shell's command widget model for media frames. The public
 * constructor finds the configuration by TWidget and creates the API widget object once. Each
 * CanExecute and Execute call converts the current frame to its API form and calls the
 * configuration's delegates. The CanExecute result also arms a one-shot timer, whose callback
 * refreshes the command on the UI dispatcher after the requested delay. Dispose stops that timer.
 */
using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Api.Common.V2.Internal.MediaFrame;
using Evvovik.Api.Common.V2.Shell;
using System.Threading;

namespace Evvovik.Api.Common.V2.Internal.Widgets
{
    internal class WrappingFrameBasedCommandWidget<TWidget> : CommandWidgetModelBase<IMediaFrameModel>, IDisposable
    {
        private readonly LoadedMediaFrameFactory _loadedMediaFrameFactory;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly WidgetCategoryModel _widgetCategoryModel;
        private readonly FrameBasedWidgetConfiguration _widgetConfiguration;
        private readonly Timer _updateWidgetStateTimer;
        private readonly object _widget;

        /// <summary>
        /// Chains to the private constructor once the configuration has been resolved from the
        /// pool.
        /// </summary>
        public WrappingFrameBasedCommandWidget(LoadedMediaFrameFactory loadedMediaFrameFactory, IUIDispatcherContext dispatcherContext, WidgetCategoryModel widgetCategoryModel, WidgetConfigurationPool widgetConfigurationPool)
            : this(loadedMediaFrameFactory, dispatcherContext, widgetCategoryModel, GetWidgetConfig(widgetConfigurationPool))
        { }

        private WrappingFrameBasedCommandWidget(LoadedMediaFrameFactory loadedMediaFrameFactory, IUIDispatcherContext dispatcherContext, WidgetCategoryModel widgetCategoryModel, FrameBasedWidgetConfiguration widgetConfiguration)
            : base(widgetConfiguration.Id, widgetCategoryModel)
        {
            _loadedMediaFrameFactory = loadedMediaFrameFactory;
            _dispatcherContext = dispatcherContext;
            _widgetCategoryModel = widgetCategoryModel;
            _widgetConfiguration = widgetConfiguration;
            // Created once per wrapper and passed to every CanExecute and Execute call, so state
            // the widget keeps persists between them.
            _widget = _widgetConfiguration.WidgetFactory();
            // Starts stopped: both the due time and the period are infinite until
            // CanExecuteCommand arms it.
            _updateWidgetStateTimer = new Timer(UpdateTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
        }

        private void UpdateTimerCallback(object state)
        {
            // Disarms the timer before queuing the refresh, so each arming yields at most one
            // callback.
            _updateWidgetStateTimer.Change(Timeout.Infinite, Timeout.Infinite);
            // The timer callback runs on a thread-pool thread, so the refresh is sent through the
            // UI dispatcher.
            _dispatcherContext.Invoke(() => UpdateWidgetCommand());
        }

        private static FrameBasedWidgetConfiguration GetWidgetConfig(WidgetConfigurationPool widgetConfigurationPool)
        {
            // Single throws when no frame-based configuration has the type TWidget, or when more
            // than one does.
            return widgetConfigurationPool.Configurations.OfType<FrameBasedWidgetConfiguration>().Single(it => it.WidgetType == typeof(TWidget));
        }

        protected override bool CanExecuteCommand()
        {
            if (Context == null)
            {
                // Without a frame the command is disabled, and the timer is left as it was.
                return false;
            }

            var result = _widgetConfiguration.CanExecute(_widget, _loadedMediaFrameFactory.ToApi(Context));
            var timeSpan = ConvertToTimeSpan(result.RequeryTimeSpan);
            // Each call replaces the previous schedule. An infinite period makes the timer
            // one-shot; for example, Second5 fires once five seconds later, while Never leaves the
            // timer stopped.
            _updateWidgetStateTimer.Change(timeSpan, Timeout.InfiniteTimeSpan);
            return result.CanExecute;
        }

        /// <summary>
        /// Never maps to an infinite span, which Timer.Change treats as no firing. Any value
        /// outside the listed cases throws.
        /// </summary>
        private TimeSpan ConvertToTimeSpan(RequeryTimeSpan requeryTimeSpan)
        {
            switch (requeryTimeSpan)
            {
                case RequeryTimeSpan.Never:
                    return Timeout.InfiniteTimeSpan;
                case RequeryTimeSpan.Second1:
                    return TimeSpan.FromSeconds(1);
                case RequeryTimeSpan.Second2:
                    return TimeSpan.FromSeconds(2);
                case RequeryTimeSpan.Second5:
                    return TimeSpan.FromSeconds(5);
                case RequeryTimeSpan.Second10:
                    return TimeSpan.FromSeconds(10);
                case RequeryTimeSpan.Second30:
                    return TimeSpan.FromSeconds(30);
                case RequeryTimeSpan.Second60:
                    return TimeSpan.FromSeconds(60);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void ExecuteCommand()
        {
            // Uses the same widget object and frame conversion as CanExecuteCommand.
            _widgetConfiguration.Execute(_widget, _loadedMediaFrameFactory.ToApi(Context));
        }

        public override IWidgetModel<IMediaFrameModel> Clone()
        {
            // The clone shares the factories, category and configuration, but gets its own widget
            // object from WidgetFactory and its own timer.
            return new WrappingFrameBasedCommandWidget<TWidget>(_loadedMediaFrameFactory,_dispatcherContext, _widgetCategoryModel, _widgetConfiguration);
        }

        public void Dispose()
        {
            // Stops further refresh callbacks for this instance only; each clone holds its own
            // timer and must be disposed separately.
            _updateWidgetStateTimer.Dispose();
        }
    }
}
