/*
 * Runs an add-on's frame-based widget inside the toolbar's command-widget model. The public
 * constructor, used by the container, finds the pooled configuration for TWidget and builds the
 * add-on widget once through WidgetFactory. CanExecuteCommand turns the current frame model into
 * its API form, asks CanExecute, and arms a one-shot timer with the requested requery interval.
 * When the timer fires, UpdateWidgetCommand is invoked through the UI dispatcher. Clone reuses the
 * configuration but creates a new add-on widget and a new timer.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Api.Common.V1.Internal.MediaUi;
using Evvovik.Api.Common.V1.Shell;
using System;
using System.Linq;
using System.Threading;

namespace Evvovik.Api.Common.V1.Internal.Shell
{
    internal class WrappingFrameBasedCommandWidget<TWidget> : CommandWidgetModelBase<IMediaFrameModel>, IDisposable
    {
        private readonly MediaFrameFactory _mediaFrameFactory;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly WidgetCategoryModel _widgetCategoryModel;
        private readonly FrameBasedWidgetConfiguration _widgetConfiguration;
        private readonly Timer _updateWidgetStateTimer;
        private readonly object _widget;

        public WrappingFrameBasedCommandWidget(
            MediaFrameFactory mediaFrameFactory,
            IUIDispatcherContext dispatcherContext,
            WidgetCategoryModel widgetCategoryModel, WidgetConfigurationPool widgetConfigurationPool)
            : this(mediaFrameFactory, dispatcherContext, widgetCategoryModel, GetWidgetConfig(widgetConfigurationPool))
        {
        }

        private WrappingFrameBasedCommandWidget(
            MediaFrameFactory mediaFrameFactory,
            IUIDispatcherContext dispatcherContext, 
            WidgetCategoryModel widgetCategoryModel, FrameBasedWidgetConfiguration widgetConfiguration) 
            : base(widgetConfiguration.Id, widgetCategoryModel)
        {
            _mediaFrameFactory = mediaFrameFactory;
            _dispatcherContext = dispatcherContext;
            _widgetCategoryModel = widgetCategoryModel;
            _widgetConfiguration = widgetConfiguration;
            _widget = _widgetConfiguration.WidgetFactory();
            // Created disarmed; only CanExecuteCommand starts it.
            _updateWidgetStateTimer = new Timer(UpdateTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
        }

        private void UpdateTimerCallback(object state)
        {
            // Disarms the timer before dispatching, so it fires once per arming until
            // CanExecuteCommand arms it again.
            _updateWidgetStateTimer.Change(Timeout.Infinite, Timeout.Infinite);
            _dispatcherContext.Invoke(() => UpdateWidgetCommand());
        }

        private static FrameBasedWidgetConfiguration GetWidgetConfig(WidgetConfigurationPool widgetConfigurationPool)
        {
            // Single throws InvalidOperationException if the pool holds no
            // FrameBasedWidgetConfiguration for TWidget, or more than one.
            return widgetConfigurationPool.Configurations.OfType<FrameBasedWidgetConfiguration>().Single(it => it.WidgetType == typeof(TWidget));
        }

        protected override bool CanExecuteCommand()
        {
            // With no frame in Context, the command is disabled and the timer is left as it is.
            if (Context == null)
            {
                return false;
            }

            var result = _widgetConfiguration.CanExecute(_widget, _mediaFrameFactory.ToApi(Context));
            TimeSpan timeSpan;
            // Maps the enum to a due time. For example, TwoSeconds gives 2 s, so the timer fires
            // once 2 s later. Never gives an infinite due time, which disarms any earlier arming,
            // and any other value throws before the timer is touched.
            switch (result.RequeryTimeSpan)
            {
                case RequeryTimeSpan.Never:
                    timeSpan = Timeout.InfiniteTimeSpan;
                    break;
                case RequeryTimeSpan.OneSecond:
                    timeSpan = TimeSpan.FromSeconds(1);
                    break;
                case RequeryTimeSpan.TwoSeconds:
                    timeSpan = TimeSpan.FromSeconds(2);
                    break;
                case RequeryTimeSpan.FiveSeconds:
                    timeSpan = TimeSpan.FromSeconds(5);
                    break;
                case RequeryTimeSpan.TenSeconds:
                    timeSpan = TimeSpan.FromSeconds(10);
                    break;
                case RequeryTimeSpan.ThirtySeconds:
                    timeSpan = TimeSpan.FromSeconds(30);
                    break;
                case RequeryTimeSpan.OneMinute:
                    timeSpan = TimeSpan.FromSeconds(60);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            _updateWidgetStateTimer.Change(timeSpan, Timeout.InfiniteTimeSpan);
            return result.CanExecute;
        }

        protected override void ExecuteCommand()
        {
            _widgetConfiguration.Execute(_widget, _mediaFrameFactory.ToApi(Context));
        }

        public override IWidgetModel<IMediaFrameModel> Clone()
        {
            // Passes the configuration already found to the private constructor, skipping the pool
            // lookup. WidgetFactory still runs again, so the clone gets its own add-on widget.
            return new WrappingFrameBasedCommandWidget<TWidget>(_mediaFrameFactory, _dispatcherContext, _widgetCategoryModel, _widgetConfiguration);
        }

        public void Dispose()
        {
            _updateWidgetStateTimer.Dispose();
        }
    }
}
