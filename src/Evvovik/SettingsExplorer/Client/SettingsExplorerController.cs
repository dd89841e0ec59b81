/*
 * Registers the command that opens the settings explorer and manages the one open instance.
 * Opening publishes a settings-opened event, then locks user input with a callback. The callback
 * builds the view, hooks its close request, registers an F1 help command under the view's content
 * id and stores all three in a scope. Close undoes those steps and disposes the lock handle.
 * Whether a scope is present is what marks the explorer as open.
 */
namespace Evvovik.SettingsExplorer.Client
{
    using System;
    using System.Linq;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Shell.Contracts.Help;
    using VelnoLin.Shell.Contracts.UserInput;
    using VelnoLin.Tools.Commands;
    using Evvovik.SettingsManagement.Resources.Properties;
    using VelnoLin.Tools.Commands.Contracts;
    using VelnoLin.Tools.Context;
    using VelnoLin.Tools.Extensions.Commands.Contracts;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.Settings;
    using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

    /// <summary>Implements settings explorer controller.</summary>
    public class SettingsExplorerController : ISettingsExplorerController
    {
        private readonly IWorkflowManager _workflowManager;
        private readonly Func<SettingsExplorerView> _viewFactory;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly IUserInputController _userInputController;
        private readonly IFenterixCommandManager _commandManager;
        private readonly IHelpManager _helpManager;

        /// <summary>
        /// Non-null only while the explorer is open. It is set inside the Lock callback and cleared
        /// by Close.
        /// </summary>
        private SettingsExplorerControllerScope _currentScope;

        /// <summary>Initializes a new instance of the <see cref="SettingsExplorerController" /> class.</summary>
        /// <param name="eventAggregator">An event aggregator.</param>
        /// <param name="userInputController">A user input controller.</param>
        /// <param name="commandManager">A command manager.</param>
        /// <param name="helpManager">A help manager.</param>
        /// <param name="workflowManager">A workflow manager.</param>
        /// <param name="viewFactory">A settings explorer view factory.</param>
        public SettingsExplorerController(
            IFenterixEventAggregator eventAggregator,
            IUserInputController userInputController,
            IFenterixCommandManager commandManager,
            IHelpManager helpManager,
            IWorkflowManager workflowManager,
            Func<SettingsExplorerView> viewFactory)
        {
            _workflowManager = workflowManager;
            _viewFactory = viewFactory;
            _eventAggregator = eventAggregator;
            _userInputController = userInputController;
            _commandManager = commandManager;
            _helpManager = helpManager;

            // Register the SettingsExplorer command.
            var openSettingsCommand = commandManager.CreateCommand(
                "SettingsExplorer",
                ContextCategory.Settings,
                x => ShowSettingsExplorer(),
                x => CanShowSettingsExplorer());
            openSettingsCommand.Title = Resources.SettingsWorkspaceName;
            openSettingsCommand.ImageUri = new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconSettings.png");
            openSettingsCommand.OrderHint = "679";
            openSettingsCommand.Tooltip = Resources.SettingsWorkspaceName;
            // Registered under Guid.Empty, whereas the F1 help command is registered under the
            // view's own content id.
            commandManager.RegisterCommand(openSettingsCommand, Guid.Empty);
        }

        private bool IsSettingsExplorerOpen()
        {
            return _currentScope != null;
        }

        private bool CanShowSettingsExplorer()
        {
            // We should never open the settings during a patient treatment... e.g. imaging.
            return _workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient);
        }

        /// <inheritdoc />
        private void ShowSettingsExplorer()
        {
            // A repeated open request while the explorer is showing returns early, so the opened
            // event is not published again and no second view is built.
            if (IsSettingsExplorerOpen())
            {
                // do nothing
                return;
            }

            // Published before Lock runs, so subscribers hear of the opening before the view
            // exists.
            _eventAggregator.GetEvent<CommonEvents.SettingsOpenedEvent>().Publish(string.Empty);

            // The scope is assigned inside the callback, so the explorer counts as open only once
            // Lock has invoked it and supplied the close handle.
            _userInputController.Lock(closeHandle =>
            {
                var view = _viewFactory();
                // Close is private and reached only through this event, so the controller's
                // cleanup depends on the view model raising CloseRequest.
                view.ViewModel.CloseRequest += Close;
                var helpF1Command = RegisterHelpForSettings(view);
                _currentScope = new SettingsExplorerControllerScope(view, helpF1Command, closeHandle);
                return view;
            }, false, false);
        }

        private IFenterixCommand RegisterHelpForSettings(SettingsExplorerView view)
        {
            // F1 shows the help that the shown page registered, under the key of its layoutable view.
            IFenterixCommand helpF1Command = _commandManager.CreateCommand(
                "SettingsGlobalHelpF1",
                ContextCategory.ContentActive,
                _ => _helpManager.ShowContextHelpItem(view.ViewModel.SelectedSection?.SelectedCategory.HelpKey ?? string.Empty, ""),
                null);

            // The help key is read when F1 is pressed, so it follows the current selection; with
            // no section selected it falls back to an empty key. Registering under the view's
            // content id lets Close unregister it with the same id.
            helpF1Command.Shortcuts = new[] { new FenterixCommandShortcut(System.Windows.Input.Key.F1) };
            _commandManager.RegisterCommand(helpF1Command, view.GetContentId());
            return helpF1Command;
        }

        /// <inheritdoc />
        private void Close()
        {
            // Close dereferences the scope, so it requires an open explorer and asserts that
            // first.
            AssertIsOpen();

            // Unsubscribing first means a later CloseRequest from this view model does not run
            // Close again.
            _currentScope.View.ViewModel.CloseRequest -= Close;
            _commandManager.UnregisterCommands(_currentScope.HelpF1Command.AsEnumerable(), _currentScope.View.GetContentId());

            // Releases the handle that Lock supplied. Clearing the scope afterwards lets the
            // explorer be opened again.
            _currentScope.CloseHandle.Dispose();
            _currentScope = null;
        }

        /// <inheritdoc />
        public void SaveIfModifiedAndClose()
        {
            AssertIsOpen();
            // Leaves the save decision to the view model. Cleanup here happens only if that view
            // model then raises CloseRequest.
            _currentScope.View.ViewModel.SaveIfModifiedAndClose();
        }

        private void AssertIsOpen()
        {
            Assertion.IsTrue(IsSettingsExplorerOpen(), "Settings explorer is not opened.");
        }
    }
}
