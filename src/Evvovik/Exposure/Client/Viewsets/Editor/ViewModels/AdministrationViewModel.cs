namespace Evvovik.Exposure.Client.Viewsets.Editor.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using Common.Viewsets.Interfaces;
    using Enums;
    using EventArgs;
    using Evvovik.Exposure.Resources.Properties;
    using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Resources.Properties;
    using VelnoLin.Shell.Contracts.Dialog;
    using Evvovik.Exposure.Client.Viewsets.ViewModels;
    using Viewsets;

    /// <summary>
    /// The view model of the template list of the <see cref="EditorViewModel"/>: the stored templates of the client,
    /// a new template created, the selected one edited or deleted. The system templates (the server's defaults) are
    /// neither edited nor deleted.
    /// </summary>
    internal sealed class AdministrationViewModel : ViewModelBase
    {
        private readonly ViewsetEditorAdapter _viewsetEditorAdapter;
        private readonly Action<Mode> _changeMode;
        private ITemplateViewModel _selectedTemplate;
        private ITemplateViewModel _createdTemplate;
        private bool _isListChanged;

        public EditorViewModel EditorViewModel { get; }

        public ObservableCollection<ITemplateViewModel> Templates { get; }

        public ITemplateViewModel SelectedTemplate
        {
            get { return _selectedTemplate; }
            set { CompareSetRaiseProperty(ref _selectedTemplate, value, () => SelectedTemplate); }
        }

        /// <summary>
        /// Whether a template was added, deleted or changed since the templates were loaded.
        /// </summary>
        public bool IsModified => _isListChanged || Templates.Any(template => template.IsViewsetModified);

        public IFenterixUICommand New { get; }

        public IFenterixUICommand Edit { get; }

        public IFenterixUICommand Delete { get; }

        public AdministrationViewModel(EditorViewModel editorViewModel, ViewsetEditorAdapter viewsetEditorAdapter, Action<Mode> changeMode)
        {
            EditorViewModel = editorViewModel;
            _viewsetEditorAdapter = viewsetEditorAdapter;
            _changeMode = changeMode;
            Templates = new ObservableCollection<ITemplateViewModel>(viewsetEditorAdapter.LoadEditorTemplates());
            SelectedTemplate = Templates.FirstOrDefault();
            EditorViewModel.ModeChanged += HandleModeChanged;

            New = new FenterixUICommand(OnNew);
            Edit = new FenterixUICommand(OnEdit, IsUserTemplateSelected);
            Delete = new FenterixUICommand(OnDelete, IsUserTemplateSelected);
        }

        /// <summary>
        /// The templates that carry the given name, ignoring case.
        /// </summary>
        public IList<ITemplateViewModel> GetNameDuplicates(string name)
        {
            return Templates.Where(template => string.Equals(template.Name, name, StringComparison.CurrentCultureIgnoreCase)).ToList();
        }

        private bool IsUserTemplateSelected()
        {
            return null != SelectedTemplate && !SelectedTemplate.IsSystemTemplate;
        }

        /// <summary>
        /// A new, empty template of the base size under the first id that neither a media descriptor nor another
        /// template of the list holds; the editor pads it to the minimum number of items.
        /// </summary>
        private void OnNew()
        {
            string templateId;
            var startId = Templates.Count + 1;
            do
            {
                templateId = _viewsetEditorAdapter.GenerateTemplateId(startId++);
            }
            while (Templates.Any(template => template.AssociatedMediaDescriptorName == templateId));

            var number = Templates.Count + 1;
            while (GetNameDuplicates(string.Format(CultureInfo.CurrentUICulture, Resources.ViewsetTemplateEditorDefaultNameFormat, number)).Any())
            {
                number++;
            }

            _createdTemplate = new TemplateViewModel(templateId, ViewsetDefinitions.BaseTotalSize, null, null,
                string.Format(CultureInfo.CurrentUICulture, Resources.ViewsetTemplateEditorDefaultNameFormat, number),
                Resources.ViewsetTemplateEditorDefaultDescription, false)
            {
                CreationTimeStamp = DateTime.Now,
                LastUsageTimeStamp = DateTime.Now
            };
            EditorViewModel.EditViewModel.CurrentTemplate = _createdTemplate;
            _changeMode?.Invoke(Mode.Creation);
        }

        private void OnEdit()
        {
            EditorViewModel.EditViewModel.CurrentTemplate = SelectedTemplate;
            _changeMode?.Invoke(Mode.Edit);
        }

        private void OnDelete()
        {
            var template = SelectedTemplate;
            var yes = new Option(BasicResources.Yes);
            var answer = EditorViewModel.DialogService.ShowOptionsDialog(new OptionsDialogData(Resources.ViewsetTemplateEditorDeleteTemplateTitle,
                string.Format(CultureInfo.CurrentUICulture, Resources.ViewsetTemplateEditorDeleteTemplateMessageFormat, template.Name),
                new List<Option> { yes, new Option(BasicResources.No, true) }));

            if (answer != yes)
            {
                return;
            }

            var index = Templates.IndexOf(template);
            Templates.Remove(template);
            _isListChanged = true;
            SelectedTemplate = Templates.ElementAtOrDefault(Math.Min(index, Templates.Count - 1));
        }

        /// <summary>
        /// Back from editing: a created template joins the list once it was accepted (until then the list holds it not,
        /// so that the editor's Done finds no other template of its name), one that was cancelled is dropped; the editor
        /// lets go of the template.
        /// </summary>
        private void HandleModeChanged(object sender, ModeChangedEventArgs e)
        {
            if (Mode.Administration != e.NewValue)
            {
                return;
            }

            if (Mode.Creation == e.OldValue)
            {
                if (null != EditorViewModel.EditViewModel.CurrentTemplate)
                {
                    Templates.Add(_createdTemplate);
                    SelectedTemplate = _createdTemplate;
                    _isListChanged = true;
                }

                _createdTemplate = null;
            }

            EditorViewModel.EditViewModel.CurrentTemplate = null;
        }
    }
}
