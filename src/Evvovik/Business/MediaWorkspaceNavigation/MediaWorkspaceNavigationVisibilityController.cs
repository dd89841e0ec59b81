/*
 * Decides when the media workspace navigation panel is shown and ties the save and save-as
 * commands to that visibility. The constructor creates both commands with keyboard shortcuts from
 * resources, each executable only while a media session is open. Each time the base class asks
 * IsVisible, the panel is visible only in the examination phase, and the commands are registered
 * globally then and unregistered otherwise. Both commands call the navigation model's
 * TrySaveCurrentSession, differing only in whether an already stored session is saved without a
 * dialog.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Common.Converters;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Business.MediaWorkspaceNavigation.Contracts;
using Evvovik.MediaWorkspaceNavigation.Resources.Properties;
using Evvovik.Presentation.MediaWorkspaceNavigation.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using System.Linq;
using System.Windows.Input;

namespace Evvovik.Business.MediaWorkspaceNavigation
{
    public class MediaWorkspaceNavigationVisibilityController : DockableViewVisibiltyControllerBase, IMediaWorkspaceNavigationVisibilityController
    {
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IMediaWorkspaceNavigationModel _mediaWorkspaceNavigationModel;
        private readonly IFenterixCommandManager _fenterixCommandManager;
        private readonly IMainWorkflowPhaseModel _mainWorkflowPhaseModel;

        /// <summary>
        /// Created lazily by the LayoutableView property and then reused.
        /// </summary>
        private LayoutableView _mediaWorkspaceNavigation;
        private IFenterixCommand _saveMediaSessionAsCommand;
        private IFenterixCommand _saveMediaSessionCommand;

        public MediaWorkspaceNavigationVisibilityController(IFenterixEventAggregator eventAggregator, ILayoutManager layoutManager, IMainWorkflowPhaseModel mainWorkflowPhaseModel, IMediaWorkspaceNavigationModel mediaWorkspaceNavigationModel, IFenterixCommandManager fenterixCommandManager, IMediaSessionManager mediaSessionManager)
            : base(eventAggregator, layoutManager)
        {
            _mediaSessionManager = mediaSessionManager;
            _mainWorkflowPhaseModel = mainWorkflowPhaseModel;
            _mediaWorkspaceNavigationModel = mediaWorkspaceNavigationModel;
            _fenterixCommandManager = fenterixCommandManager;
            // The CanExecute lambda keeps the command disabled while no media session is current;
            // the shortcut strings come from the Shortcuts resources.
            _saveMediaSessionAsCommand = _fenterixCommandManager.CreateCommand("MediaWorkspaceNavigationVisibilityController_SaveMediaSessionAsCommand", 
                ContextCategory.Global, o => OnSaveMediaSessionAs(), o => _mediaSessionManager.CurrentMediaSession != null);
            _saveMediaSessionAsCommand.Shortcuts = FenterixKeyGestureConverter.GetFenterixCommandShortcutsFromString(Shortcuts.SaveCurrentSessionAs_Shortcut);
            _saveMediaSessionCommand = _fenterixCommandManager.CreateCommand("MediaWorkspaceNavigationVisibilityController_SaveMediaSessionCommand", 
                ContextCategory.Global, o => OnSaveMediaSession(),o => _mediaSessionManager.CurrentMediaSession != null);
            _saveMediaSessionCommand.Shortcuts = FenterixKeyGestureConverter.GetFenterixCommandShortcutsFromString(Shortcuts.SaveCurrentSession_Shortcut);
        }

        protected override LayoutableView LayoutableView
        {
            get
            {
                // The view is created once, bound to the navigation model, in the
                // MediaWorkspaceNavigation context; later calls return the cached instance.
                return _mediaWorkspaceNavigation
                    ?? (_mediaWorkspaceNavigation = LayoutManager.CreateLayoutableView<IMediaWorkspaceNavigationView, IMediaWorkspaceNavigationViewModel, IMediaWorkspaceNavigationModel>(
                    ContextCategory.MediaWorkspaceNavigation, _mediaWorkspaceNavigationModel, null));
            }
        }

        protected void UnregisterCommonCommands(LayoutableView view)
        {
            // Global commands are registered under Guid.Empty; each command is removed only if
            // present, so calling this again while hidden does nothing further.
            var commands = _fenterixCommandManager.GetRegisteredCommands(System.Guid.Empty);

            if (commands.Any(c => c == _saveMediaSessionAsCommand))
            {
                _fenterixCommandManager.UnregisterCommand(_saveMediaSessionAsCommand.Key, System.Guid.Empty);

            }
            if (commands.Any(c => c == _saveMediaSessionCommand))
            {
                _fenterixCommandManager.UnregisterCommand(_saveMediaSessionCommand.Key, System.Guid.Empty);
            }
        }

        protected void RegisterCommonCommands(LayoutableView view)
        {
            // Checked by reference against the registered list so repeated IsVisible calls while
            // visible do not register the same command twice.
            var commands = _fenterixCommandManager.GetRegisteredCommands(System.Guid.Empty);

            if (commands.All(c => c != _saveMediaSessionAsCommand))
            {
                _fenterixCommandManager.RegisterCommand(_saveMediaSessionAsCommand, System.Guid.Empty);
            }
            if (commands.All(c => c != _saveMediaSessionCommand))
            {
                _fenterixCommandManager.RegisterCommand(_saveMediaSessionCommand, System.Guid.Empty);
            }
        }

        private void OnSaveMediaSession()
        {
            // Passing true saves an already stored session under its title without asking.
            _mediaWorkspaceNavigationModel.TrySaveCurrentSession(true);
        }

        private void OnSaveMediaSessionAs()
        {
            // Passing false goes straight to the save dialog so the user can enter a new title.
            _mediaWorkspaceNavigationModel.TrySaveCurrentSession(false);
        }

        protected override bool IsVisible(LayoutableView layoutableView)
        {

            // Besides answering visibility, this keeps command registration in step with it, so
            // the save commands are registered only during the examination phase. Reading the
            // LayoutableView property here also creates the view on the first call.
            var isVisible = _mainWorkflowPhaseModel.ActiveMainWorkflowPhase == MainWorkflowPhases.EXAMINATION_PHASE;
            if(isVisible)
            {
                RegisterCommonCommands(LayoutableView);
            } else
            {
                UnregisterCommonCommands(LayoutableView);
            }
            return isVisible;
        }
    }
}
