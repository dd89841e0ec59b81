/*
 * Configures the shared toolbar visibility controller for the 3D imaging workspace view and
 * toolbar view, tying it to the active media document context category; all behavior comes from
 * the base class.
 */
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Presentation.Imaging3D.Contracts;

namespace Evvovik.Business.Imaging3D
{
    public class Imaging3DToolbarVisibilityController : ToolbarVisibilityController<IImaging3DWorkspaceView, IToolbarView>
    {
        public Imaging3DToolbarVisibilityController(IToolbarModel toolbarModel, IFenterixEventAggregator eventAggregator, ILayoutManager layoutManager) : base(ContextCategory.ActiveMediaDocument, toolbarModel, eventAggregator, layoutManager)
        {
        }
    }
}
