/*
 * Creates one global command that performs the output overview workflow step and binds it to the
 * shortcut configured in the resources. The command is enabled only when the workflow manager can
 * perform that step. It is built lazily on the first RegisterShortcuts call and then reused, so
 * register and unregister pass the same instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Evvovik.Export.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Presentation.Common.Converters;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Extensions.Commands.Contracts;

namespace Evvovik.Business.Export
{
    public class ShortcutsHandler
    {
        private readonly IWorkflowManager _workflowManager;

        private readonly IFenterixCommandManager _commandManager;

        private IFenterixCommand _goToOutputPhaseCommand;

        /// <summary>
        /// Keeps repeated RegisterShortcuts calls from creating a second command.
        /// UnregisterShortcuts depends on a prior RegisterShortcuts, because the command field is
        /// set only there.
        /// </summary>
        private bool _commandsInitialized;

        public ShortcutsHandler(IWorkflowManager workflowManager, IFenterixCommandManager commandManager)
        {
            this._workflowManager = workflowManager;
            this._commandManager = commandManager;
        }

        public void UnregisterShortcuts()
        {
            this._commandManager.UnregisterCommands((IEnumerable<IFenterixCommand>) new Collection<IFenterixCommand>()
            {
                this._goToOutputPhaseCommand
            }, Guid.Empty);
        }

        public void RegisterShortcuts()
        {
            if (!this._commandsInitialized)
            {
                this.InitializeCommands();
                this._commandsInitialized = true;
            }
            this._commandManager.RegisterCommands((IEnumerable<IFenterixCommand>) new Collection<IFenterixCommand>()
            {
                this._goToOutputPhaseCommand
            }, Guid.Empty);
        }

        private void InitializeCommands()
        {
            this._goToOutputPhaseCommand = this._commandManager.CreateCommand("ExportModule_GoToOutputPhaseCommand", ContextCategory.GlobalContextCategory, (o => this.GoToOutputPhase()), (o => this.CanGoToOutputPhase()));
            // The shortcut string from the resources is parsed into the command's key gestures by
            // the converter; the command name and global context category are fixed.
            this._goToOutputPhaseCommand.Shortcuts = FenterixKeyGestureConverter.GetFenterixCommandShortcutsFromString(Shortcuts.GoToOutputPhase);
        }

        private bool CanGoToOutputPhase()
        {
            return this._workflowManager.CanPerformWorkflowStep<OutputOverviewWorkflowStep>();
        }

        private void GoToOutputPhase()
        {
            this._workflowManager.PerformWorkflowStep<OutputOverviewWorkflowStep>();
        }
    }
}
