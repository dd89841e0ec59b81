/*
 * Drives toolbar visibility for the compare view under ContextCategory.Context7. It adds no
 * behavior of its own and only passes the toolbar model, event aggregator and layout manager to
 * the generic base controller.
 */
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Presentation.MediaCompare.Contracts;
using Evvovik.Sidexis.Business.Common;

namespace Evvovik.Business.MediaCompare
{
    public class MediaCompareToolbarVisibilityController : ToolbarVisibilityController<IMediaCompareView, IToolbarView>
    {
        public MediaCompareToolbarVisibilityController(IToolbarModel toolbarModel, IFenterixEventAggregator eventAggregator, ILayoutManager layoutManager)
            : base(ContextCategory.Context7, toolbarModel, eventAggregator, layoutManager)
        { }
    }
}
