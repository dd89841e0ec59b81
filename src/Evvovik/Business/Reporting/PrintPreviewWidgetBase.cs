/*
 * Base for print-preview command widgets: each subclass names one PrintPreviewAction, and the
 * command asks the print media model's interaction context whether that action is allowed and then
 * performs it.
 */
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;
using VelnoLin.Tools.Extensions.Logging;
using Evvovik.Business.Reporting.Contracts;

namespace Evvovik.Business.Reporting
{
    public abstract class PrintPreviewWidgetBase : CommandWidgetModelBase<IPrintMediaModel>, IPrintPreviewWidget
    {
        protected PrintPreviewWidgetBase(string id,WidgetCategoryModel category)
            : base(id, category)
        {
           
        }

        #region Public members

        public abstract PrintPreviewAction PrintPreviewAction { get; }

        #endregion


        protected override bool CanExecuteCommand()
        {
            return Context.InteractionContext != null && Context.InteractionContext.CanInteract(PrintPreviewAction);
        }

        protected override void ExecuteCommand()
        {
            // InteractionContext is not checked for null here; that check is made only in
            // CanExecuteCommand.
            Context.InteractionContext.Interact(PrintPreviewAction);
        }

     
        
    }
}
