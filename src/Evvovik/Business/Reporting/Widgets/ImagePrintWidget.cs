/*
 * A command widget for media frame models whose command is always enabled.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Presentation.Printing.Contracts;

namespace Evvovik.Business.Reporting.Widgets
{
    public class ImagePrintWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        public ImagePrintWidget(string id, WidgetCategoryModel category)
            : base(id, category)
        {

        }
        /// <summary>
        /// Returning true unconditionally keeps the command enabled whatever the media frame's
        /// state.
        /// </summary>
        protected override bool CanExecuteCommand()
        {
            return true;
        }

        protected override void ExecuteCommand()
        {
        }
    }
}
