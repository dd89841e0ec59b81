namespace Evvovik.Business.MediaDisplay
{
    using VelnoLin.Shell.Contracts.Layout;
    using VelnoLin.Shell.Widgets.Contracts;
    using VelnoLin.Tools.Context;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using Evvovik.Presentation.MediaDisplay.Contracts;
    using Evvovik.Sidexis.Business.Common;

    /// <summary>
    /// Controls toolbar visibility in the LightDesk.
    /// </summary>
    public class LightDeskToolbarVisibilityController : ToolbarVisibilityController<ILightDeskWorkspaceView, IToolbarView>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LightDeskToolbarVisibilityController"/> class.
        /// </summary>
        public LightDeskToolbarVisibilityController(IToolbarModel toolbarModel,
            IFenterixEventAggregator eventAggregator,
            ILayoutManager layoutManager)
        : base(ContextCategory.LightDeskContext, toolbarModel, eventAggregator, layoutManager)
        {
        }
    }
}
