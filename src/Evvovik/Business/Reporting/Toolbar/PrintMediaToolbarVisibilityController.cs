/*
 * Gives the print media view's toolbar the shared ToolbarVisibilityController behaviour and adds
 * no logic of its own.
 */
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Presentation.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts;

namespace Evvovik.Business.Reporting.Toolbar
{
    public class PrintMediaToolbarVisibilityController : ToolbarVisibilityController<IPrintMediaView,IToolbarView>
    {
        /// <summary>
        /// The context category is fixed to MediaFrame. The toolbar model, event aggregator and
        /// layout manager go to the base unchanged.
        /// </summary>
        public PrintMediaToolbarVisibilityController(IToolbarModel toolbarModel, IFenterixEventAggregator eventAggregator,ILayoutManager layoutManager) :
            base(VelnoLin.Tools.Context.ContextCategory.MediaFrame, toolbarModel, eventAggregator,layoutManager)
        {

        }
    }
}
