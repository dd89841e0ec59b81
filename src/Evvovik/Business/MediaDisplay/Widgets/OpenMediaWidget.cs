/*
 * Widget without a command of its own. It is ready for any non-null context that is an instance of
 * one of AcceptableContextTypes. Reset clears the context by setting it to null.
 */
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.MediaDisplay.Widgets
{
    public class OpenMediaWidget : WidgetModelBase<IMediaWorkspaceModel>
    {
        public OpenMediaWidget(WidgetCategoryModel category) : base(SidexisWidgetIds.OpenMedia, category)
        {
        }

        public override void Reset()
        {
            Context = null;
        }

        public override bool IsReadyForContext(IMediaWorkspaceModel context)
        {
            return context != null && AcceptableContextTypes.Any(it => it.IsInstanceOfType(context));
        }
    }
}
