/*
 * Extension methods that each ask the layout manager for a layoutable view of one traybar item
 * kind. Each passes the view, view model and model interface types together with the model.
 */
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;
using Evvovik.Sidexis.Presentation.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Presentation.Common.Traybar
{
    public static class LayoutManagerExtensions
    {
        public static LayoutableView CreateBalloonIndicator(this ILayoutManager layoutManager, IBalloonIndicatorModel model)
        {
            // All three helpers fix the context category to Important, so using another category
            // needs a direct CreateLayoutableView call.
            return layoutManager.CreateLayoutableView<IBalloonIndicatorView, IBalloonIndicatorViewModel, IBalloonIndicatorModel>(VelnoLin.Tools.Context.ContextCategory.Important, model);
        }

        public static LayoutableView CreateWindowIndicator(this ILayoutManager layoutManager, IWindowIndicatorModel model)
        {
            return layoutManager.CreateLayoutableView<IWindowIndicatorView, IWindowIndicatorViewModel, IWindowIndicatorModel>(VelnoLin.Tools.Context.ContextCategory.Important, model);
        }

        public static LayoutableView CreateCommandTraybarItem(this ILayoutManager layoutManager, ICommandTraybarItemModel model)
        {
            return layoutManager.CreateLayoutableView<ICommandTraybarItemView, ICommandTraybarItemViewModel, ICommandTraybarItemModel>(VelnoLin.Tools.Context.ContextCategory.Important, model);
        }
    }
}
