/*
 * Collects the widgets registered for the print preview toolbar and hands them to the
 * UpdateWidgetRequiredCallback delegate. A workspace change supplies the view's model as the new
 * context, and a refresh request repeats collection with the stored context. Both handlers run on
 * the publisher's thread.
 */
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.Reporting.Contracts;
using System;
using System.Linq;
using WidgetEvents = VelnoLin.Shell.Widgets.Contracts.Events.CollectWidgetEvents;
using Evvovik.Sidexis.Business.Common.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.Presentation.Reporting.Contracts;

namespace Evvovik.Business.Reporting.Toolbar
{
    internal class PrintMediaWidgetCollectPolicy : IWidgetCollectPolicy
    {
        private readonly IWidgetCatalog _widgetCatalog;
        private readonly IFenterixEventAggregator _eventAggregator;
        /// <summary>
        /// Stores the last non-null context so that a refresh can repeat the query. It starts as a
        /// bare object, not null.
        /// </summary>
        private object _lastKnowContext;

        public PrintMediaWidgetCollectPolicy(IFenterixEventAggregator eventAggregator, IWidgetCatalog widgetCatalog)
        {
            _lastKnowContext = new object();
            _eventAggregator = eventAggregator;
            _widgetCatalog = widgetCatalog;

            _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Subscribe(v => CollectWidgets((v.View as IPrintMediaView).GetValueOrDefault(i => i.ViewModel.Model, null)), FenterixThreadOption.PublisherThread);
            // The dynamic cast makes TContext come from the stored context's runtime type rather
            // than from object.
            _eventAggregator.GetEvent<WidgetEvents.RefreshCollectWidgets>().Subscribe(v => { CollectWidgets((dynamic) _lastKnowContext); }, FenterixThreadOption.PublisherThread);
        }

        public Action<System.Collections.Generic.IEnumerable<IWidgetModel>, bool> UpdateWidgetRequiredCallback { get; set; }

        private void CollectWidgets<TContext>(TContext context)
        {
            // A workspace whose view is not a print media view falls back to null here. That
            // change is ignored and the stored context is kept.
            if (context == null)
            {
                return;
            }

            _lastKnowContext = context;
            var widgets =
                _widgetCatalog.Get(context,
                    availableToolbars => availableToolbars.Contains(ToolbarRegistrationCategory.PrintPreview))
                    .ToList();

            UpdateWidgetRequiredCallback.InvokeIfNotNull(widgets, context == null);
        }

        
    }
}
