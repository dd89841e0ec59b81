/*
 * Widget without a command of its own. It is ready for any non-null context that is an instance of
 * one of AcceptableContextTypes. Reset drops the context by setting it to null.
 */
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.MediaDisplay.Widgets
{
    public class ObjectBrowserWidget : WidgetModelBase<IMediaWorkspaceModel>
    {
        public ObjectBrowserWidget(WidgetCategoryModel category) : base(SidexisWidgetIds.ObjectBrowser, category)
        {
        }

        public override void Reset()
        {
            Context = null;
        }

        #region Overrides of WidgetModelBase

        public override bool IsReadyForContext(IMediaWorkspaceModel context)
        {
            // Replaces the base check with a type test against every entry in
            // AcceptableContextTypes.
            return context != null && AcceptableContextTypes.Any(it => it.IsInstanceOfType(context));
        }
        #endregion Overrides of WidgetModelBase
    }
}
