/*
 * Command widget bound to a media workspace, enabled only when the workspace is set, its frame
 * collection is not null and it holds at least one frame.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Logging;

namespace Evvovik.Business.Reporting.Widgets
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class WorkspacePrintWidget : CommandWidgetModelBase<IMediaWorkspaceModel>
    {
    

        public WorkspacePrintWidget(string id,WidgetCategoryModel category)
            : base(id, category)
        {
            
        }

        #region Overrides
        protected override bool CanExecuteCommand()
        {
            var mediaWorkspaceModel = Context;
            // The null checks come before Any(), so an unbound widget or a workspace without a
            // frame list is disabled.
            return mediaWorkspaceModel != null && mediaWorkspaceModel.MediaFrames != null &&
                   mediaWorkspaceModel.MediaFrames.Any();
        }

        protected override void ExecuteCommand()
        {
        }
        #endregion

    }
}
