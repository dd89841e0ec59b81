namespace Evvovik.Exposure.Client.Viewsets.Editor.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Enums;
    using EventArgs;
    using Evvovik.Exposure.Resources.Properties;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Resources.Properties;
    using VelnoLin.Shell.Contracts.Dialog;
    using Viewsets;

    /// <summary>
    /// The view model of the viewset template editor (the tool of the tools area's exposure section): it holds the
    /// screens of the editor (the template list, the editing of one template and the locked notice), switches between
    /// them by <see cref="Mode"/>, and stores the templates through the <see cref="ViewsetEditorAdapter"/> when the
    /// editor is closed.
    /// </summary>
    public sealed class EditorViewModel : ViewModelBase
    {
        private readonly ViewsetEditorAdapter _viewsetEditorAdapter;
        private Mode _mode;

        /// <summary>
        /// Raised after <see cref="Mode"/> changed, with the mode left and the mode entered.
        /// </summary>
        public event EventHandler<ModeChangedEventArgs> ModeChanged;

        /// <summary>
        /// The screen the editor shows; it starts with the template list.
        /// </summary>
        public Mode Mode
        {
            get { return _mode; }
            private set
            {
                var oldValue = _mode;
                CompareSetRaiseProperty(ref _mode, value, null, null, () => Mode, () => ModeChanged?.Invoke(this, new ModeChangedEventArgs(oldValue, value)), null);
            }
        }

        public IDialogService DialogService { get; }

        internal LockedViewModel LockedViewModel { get; }

        internal AdministrationViewModel AdministrationViewModel { get; }

        internal EditViewModel EditViewModel { get; }

        public EditorViewModel(ViewsetEditorAdapter viewsetEditorAdapter, IDialogService dialogService)
        {
            _viewsetEditorAdapter = viewsetEditorAdapter;
            DialogService = dialogService;
            _mode = Mode.Administration;

            AdministrationViewModel = new AdministrationViewModel(this, viewsetEditorAdapter, ChangeMode);
            EditViewModel = new EditViewModel(this, ChangeMode);
            LockedViewModel = new LockedViewModel(this, ChangeMode);
        }

        private void ChangeMode(Mode mode)
        {
            Mode = mode;
        }

        /// <summary>
        /// A template still being edited or created when the editor closes is left as on cancel.
        /// </summary>
        public void CheckAndHandleModeBeforeClosing()
        {
            if (Mode.Administration != Mode)
            {
                EditViewModel.Cancel.Execute(null);
            }
        }

        /// <summary>
        /// Stores the templates when one of them was changed, added or deleted and the user agrees.
        /// </summary>
        public void SaveAndClose()
        {
            if (!AdministrationViewModel.IsModified)
            {
                return;
            }

            var yes = new Option(BasicResources.Yes);
            var answer = DialogService.ShowOptionsDialog(new OptionsDialogData(Resources.ViewsetTemplateEditorSaveYesNoCancelTitle,
                Resources.ViewsetTemplateEditorSaveYesNoCancelMessage, new List<Option> { yes, new Option(BasicResources.No, true) }));

            if (answer == yes)
            {
                _viewsetEditorAdapter.SaveEditorTemplates(AdministrationViewModel.Templates.ToList());
            }
        }
    }
}
