/*
 * Runs the print preview of an object. Start checks for printers, starts the print media model
 * with this class's Finish as the model's finish action, then performs the output overview step
 * and registers the preview view. While the preview is shown, the class listens for workspace
 * changes and finishes as soon as another view becomes the workspace. Finish drops the view, stops
 * listening, returns to the current workspace and cleans up the model's state.
 */
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using static VelnoLin.Shell.Contracts.Layout.LayoutEvents;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Presentation.Reporting.Contracts;
using Evvovik.Reporting.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using static Evvovik.Sidexis.Business.Common.Contracts.Events.ConfigurationSaveEvents;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Reporting;
using System;

namespace Evvovik.Business.Reporting
{
   public class PreviewPrintWorkflow : IPrintWorkflow
   {
      private readonly IFenterixEventAggregator _eventAggregator;
      private readonly IPrintMediaModel _printMediaModel;
      private readonly ILayoutManager _layoutManager;
      private readonly IWorkflowManager _workflowManager;
      /// <summary>
      /// Created lazily by CreateView. Finish sets it to null, so each Start after a Finish builds
      /// a fresh view.
      /// </summary>
      private LayoutableView _printMediaView;
      private readonly ShowCurrentWorkspaceWorkflow _showCurrentWorkspaceWorkflow;

      public PreviewPrintWorkflow(
         IFenterixEventAggregator eventAggregator,
         IPrintMediaModel printMediaModel,
         ILayoutManager layoutManager,
         IWorkflowManager workflowManager,
         ShowCurrentWorkspaceWorkflow showCurrentWorkspaceWorkflow)
      {
         _eventAggregator = eventAggregator;
         _printMediaModel = printMediaModel;
         _layoutManager = layoutManager;
         _workflowManager = workflowManager;
         _showCurrentWorkspaceWorkflow = showCurrentWorkspaceWorkflow;
      }

      public void Start(object printObject)
      {
         // With no printers, the user gets a confirm message and the model is never started, so
         // Finish is not needed.
         if (_printMediaModel.AvailablePrinters.IsNullOrEmpty())
         {
            _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(Resources.PrintError_NoPrinter, null));
            return;
         }

         // The model gets Finish as its finish action, so printing from the model also tears down
         // this workflow. Building starts here, before the view is registered.
         _printMediaModel.Start(printObject, Finish);
         ActivateOutputPhaseAndShowPrintPreview();
      }

      public void Finish()
      {
         // Clearing the view first lets OnUiWorkspaceChanged and the next Start see that no
         // preview is shown.
         _printMediaView = null;
         _eventAggregator.GetEvent<WorkspaceChangedEvent>().Unsubscribe(OnUiWorkspaceChanged);
         _showCurrentWorkspaceWorkflow.TryExecute();
         _printMediaModel.CleanupState();
      }

      private void ActivateOutputPhaseAndShowPrintPreview()
      {
         // This is only non-null when Start runs again without a Finish in between. The old view
         // is unregistered so that the same view is not registered twice below.
         if (_printMediaView != null)
         {
            _layoutManager.TryUnregisterView(_printMediaView);
         }

         // We activate the output phase to force registrations of dependent objects. Since output is not really part of the phase workflow, we do not need the result at this point.

         if (!_workflowManager.CanPerformWorkflowStep<OutputOverviewWorkflowStep>())
         {
            // When the step is not allowed, the preview view is not shown and no workspace
            // subscription is made, even though the model was already started.
            return;
         }

         _workflowManager.PerformWorkflowStep<OutputOverviewWorkflowStep>();

         // Since data cleanups will remove our printview, we only create a new one if it is no longer existent.

         if (_printMediaView == null)
         {
            _printMediaView = CreateView();
         }

         _layoutManager.RegisterView(_printMediaView);
         // The handler runs on the publisher thread, so Finish happens synchronously while the
         // workspace change is being published.
         _eventAggregator.GetEvent<WorkspaceChangedEvent>().Subscribe(OnUiWorkspaceChanged, FenterixThreadOption.PublisherThread);
      }

      private LayoutableView CreateView()
      {
         // The view is bound to this workflow's model instance in the presentation context, and
         // context help is attached before it is registered.
         var layoutable = _layoutManager.CreateLayoutableView<IPrintMediaView, IPrintMediaViewModel, IPrintMediaModel>(VelnoLin.Tools.Context.ContextCategory.Presentation, _printMediaModel);
         layoutable.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle);

         return layoutable;
      }

      private void OnUiWorkspaceChanged(LayoutableView obj)
      {
         // A workspace change to the print view itself is ignored. Any other view becoming the
         // workspace ends the preview.
         if (obj != _printMediaView)
         {
            Finish();
         }
      }
   }
}
