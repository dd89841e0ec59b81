/*
 * Adds a "ToolsArea" command that opens the tools area and closes it again. Control runs from the
 * command's execute delegate through `ShowToolsArea` to `IUserInputController.Lock`, whose
 * callback builds the view and stores it with its close handle in `_currentScope`. `_currentScope`
 * is the only state. It is non-null exactly while the area is open. `Close`, reached through the
 * view model's `CloseRequest` or directly through `IToolsAreaController`, undoes all three steps.
 * `Close` must only be called while the area is open.
 */
using VelnoLin.Shell.Contracts.ToolsArea;
using VelnoLin.Shell.Contracts.UserInput;
using Evvovik.Sidexis.Business.Common.Contracts.ToolsArea;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using System;

namespace Evvovik.ToolsArea.Client 
{
    public class ToolsAreaController : IToolsAreaController
    {
        private readonly IToolsAreaRepository _toolsAreaRepository;
        private readonly IUserInputController _userInputController;
        private readonly IWorkflowManager _workflowManager;
        /// <summary>
        /// Non-null only between a successful `Lock` callback and `Close`; `IsToolsAreaOpen` reads
        /// this field alone.
        /// </summary>
        private ToolsAreaControllerScope _currentScope;

        public ToolsAreaController(IToolsAreaRepository toolsAreaRepository, IUserInputController userInputController, IWorkflowManager workflowManager, IFenterixCommandManager commandManager)
        {
            _toolsAreaRepository = toolsAreaRepository;
            _userInputController = userInputController;
            _workflowManager = workflowManager;

            // The command is registered as soon as the controller is constructed, so just
            // resolving the controller is enough to make the button available.
            CreateAndRegisterToolsAreaCommandAndButton(commandManager);
        }

        private void CreateAndRegisterToolsAreaCommandAndButton(IFenterixCommandManager commandManager)
        {
            // The predicate lets the command system enable the button through `CanShowToolsArea`,
            // and the execute delegate ignores the command parameter.
            var toolsAreaCommand = commandManager.CreateCommand("ToolsArea", ContextCategory.Patient, x => ShowToolsArea(), x => CanShowToolsArea());
            toolsAreaCommand.Title = "TODO";
            toolsAreaCommand.ImageUri = new Uri("pack://application:,,,/Fenterix;component/Evvovik.ToolsAreaModule/Resources/Icon.png");
            toolsAreaCommand.OrderHint = "670";
            toolsAreaCommand.Tooltip = global::Sidexis.ToolsArea.Resources.Properties.Resources.Tooltip;
            commandManager.RegisterCommand(toolsAreaCommand, Guid.Empty);
        }

        private void ShowToolsArea()
        {
            // A second execution while the area is open does nothing, so the view is never created
            // twice.
            if (IsToolsAreaOpen())
            {
                return;
            }
            CreateAndShowToolsArea();
        }

        private bool IsToolsAreaOpen()
        {
            return _currentScope != null;
        }

        private void CreateAndShowToolsArea()
        {
            // The view and the scope are built inside the callback because the close handle only
            // exists there. The returned view is what `Lock` receives.
            _userInputController.Lock(closeHandle =>
            {
                var toolsAreaView = CreateToolsAreaView();
                _currentScope = CreateNewScope(toolsAreaView, closeHandle);

                return toolsAreaView;
            }, false, false);
        }

        private ToolsAreaView CreateToolsAreaView()
        {
            var toolsAreaView = new ToolsAreaView(new ToolsAreaViewModel(_toolsAreaRepository.GetSections(), _toolsAreaRepository.GetTools()));
            // This subscription is removed again in `Close`, so each view only ever closes its own
            // scope.
            toolsAreaView.ViewModel.CloseRequest += Close;
            return toolsAreaView;
        }

        private static ToolsAreaControllerScope CreateNewScope(ToolsAreaView view, IDisposable closeHandle)
        {
            return new ToolsAreaControllerScope(view, closeHandle);
        }

        private bool CanShowToolsArea()
        {
            // The area can be opened only when the workflow manager allows a patient registration
            // step with the `NoPatient` payload.
            return _workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient);
        }

        #region IToolsAreaController

        public void Close()
        {
            // `Close` must only be called while the area is open, and the assertion checks that.
            AssertIsOpen();

            _currentScope.View.ViewModel.CloseRequest -= Close;
            // Disposing the handle from `Lock` ends the lock, and clearing the scope afterwards
            // lets `ShowToolsArea` open a fresh view next time.
            _currentScope.CloseHandle.Dispose();
            _currentScope = null;
        }

        private void AssertIsOpen()
        {
            Assertion.IsTrue(IsToolsAreaOpen(), "Tools area is not opened.");
        }

        #endregion
    }
}
