using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using Evvovik.Presentation.Sidexis3GApp.Contracts.MenuBar;

namespace Evvovik.Presentation.Sidexis3GApp.MenuBar
{
    /// <summary>
    /// View model of the menu bar in the workflow's top area; its model is the command manager whose commands the bar
    /// offers: the global ones (Guid.Empty) of the menu's categories (controls, the patient's tools area, settings), in
    /// their OrderHint order, again whenever the registered commands change. The help item offers the help manager's global help items as its command's parameter,
    /// and the about entries (the about dialog registrar's), each of which opens its control through the dialog service.
    /// </summary>
    public class MenuBarViewModel : ViewModelBase<IFenterixCommandManager>, IMenuBarViewModel
    {
        private readonly IHelpManager _helpManager;
        private readonly IAboutDialogRegistrar _aboutDialogRegistrar;
        private IList<CommandViewModel> _commands = new List<CommandViewModel>();

        public MenuBarViewModel(IHelpManager helpManager, IAboutDialogRegistrar aboutDialogRegistrar, IDialogService dialogService)
        {
            _helpManager = helpManager;
            _aboutDialogRegistrar = aboutDialogRegistrar;
            _aboutDialogRegistrar.RegistrationsChanged += OnAboutEntriesChanged;
            ShowAboutEntryCommand = new FenterixUICommand<DialogRegistration>(entry => dialogService.CreateModalDialog(entry.DialogControl, entry.MenuEntryText).Show());
        }

        public IList<CommandViewModel> Commands
        {
            get { return _commands; }
            private set { CompareSetRaiseProperty(ref _commands, value); }
        }

        public IEnumerable<HelpItem> HelpItems
        {
            get { return _helpManager.AvailableGlobalHelpItems; }
        }

        public IEnumerable<DialogRegistration> AboutEntries
        {
            get { return _aboutDialogRegistrar.Registrations; }
        }

        public ICommand ShowAboutEntryCommand { get; }

        protected override void ModelChanged(IFenterixCommandManager oldModel, IFenterixCommandManager newModel)
        {
            if (oldModel != null)
                oldModel.RegisteredCommandsChanged -= OnRegisteredCommandsChanged;
            if (newModel != null)
                newModel.RegisteredCommandsChanged += OnRegisteredCommandsChanged;
            OnRegisteredCommandsChanged(newModel, EventArgs.Empty);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Model != null)
                Model.RegisteredCommandsChanged -= OnRegisteredCommandsChanged;
            if (isDisposing)
                _aboutDialogRegistrar.RegistrationsChanged -= OnAboutEntriesChanged;
        }

        private void OnAboutEntriesChanged()
        {
            RaisePropertyChanged(nameof(AboutEntries));
        }

        private void OnRegisteredCommandsChanged(object sender, EventArgs e)
        {
            Commands = Model == null ? new List<CommandViewModel>()
                : Model.GetRegisteredCommands(Guid.Empty)
                    .Where(command => command.Category == ContextCategory.Controls || command.Category == ContextCategory.Patient
                        || command.Category == ContextCategory.Settings)
                    .OrderBy(command => int.Parse(command.OrderHint)).Select(command => new CommandViewModel(command)).ToList();
        }
    }
}
