/*
 * Shows the settings manager's sections as SectionViewModels and drives the settings dialog's save
 * and cancel. The sections are resynchronized whenever a section is registered or a tracked
 * section's categories change. Selecting a section selects one of its categories. Selecting a
 * category saves pending valid edits and lazily initializes that category. Save and cancel walk
 * the contents of every category, saving or resetting the modified ones, then invoke the
 * CloseRequest subscribers. The shared _isSynchronizing flag blocks the SelectedSection setter and
 * the save in OnCategorySelected while the collection is being rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Weak;
using Evvovik.SettingsManagement.Resources.Properties;

namespace Evvovik.SettingsExplorer.Client
{
    public class SettingsExplorerViewModel : ViewModelBase
    {
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly ISettingsManager _settingsManager;
        private readonly ILayoutManager _layoutManager;

        private SectionViewModel _selectedSection;
        private bool _isSynchronizing;

        private readonly ObservableCollection<SectionViewModel> _sections = new ObservableCollection<SectionViewModel>();
        /// <summary>
        /// Starting from a combined no-op action gives CloseSettingsExplorer something to invoke
        /// even when nobody has subscribed.
        /// </summary>
        private WeakMulticastDelegate _closeRequest = WeakMulticastDelegate.CombineUnique(null, new Action(() => { }));

        public SettingsExplorerViewModel(IFenterixEventAggregator fenterixEventAggregator,
                                         ISettingsManager settingsManager,
                                         ILayoutManager layoutManager)
        {
            _eventAggregator = fenterixEventAggregator;
            _settingsManager = settingsManager;
            _layoutManager = layoutManager;

            // With no modified content, IsValidToSave is vacuously true, so Save stays enabled and
            // then only closes.
            SaveCommand = new FenterixUICommand(param => SaveIfModifiedAndClose(), param => IsSaveButtonEnabled());
            CancelCommand = new FenterixUICommand(param => Cancel(), param => CanCancel());

            // Sections must exist before the preferred section can be chosen, so synchronization
            // comes first.
            SynchronizeSections();

            // Each newly registered section triggers a full resynchronization, which keeps the
            // current selection where it can.
            settingsManager.SectionRegistered += (sender, args) => SynchronizeSections();

            TrySelectPreferedSettings();
        }

        public IFenterixUICommand SaveCommand { get; private set; }
        public IFenterixUICommand CancelCommand { get; private set; }

        public event Action CloseRequest
        {
            add { _closeRequest = WeakMulticastDelegate.CombineUnique(_closeRequest, value); }
            remove { _closeRequest = WeakMulticastDelegate.Remove(_closeRequest, value); }
        }

        public bool IsDefaultCancelButton
        {
            // Exactly one of the two buttons is the default: Save while saving is allowed,
            // otherwise Cancel.
            get { return !IsDefaultSaveButton; }
        }

        public bool IsDefaultSaveButton
        {
            get { return IsSaveButtonEnabled(); }
        }

        public IEnumerable<SectionViewModel> Sections
        {
            get { return _sections; }
        }

        public SectionViewModel SelectedSection
        {
            get { return _selectedSection; }
            set
            {
                // Assignments made during SynchronizeSections are dropped. That method writes
                // _selectedSection directly and raises the change once at the end.
                if (_isSynchronizing)
                {
                    return;
                }

                _selectedSection = value;

                if (_selectedSection != null)
                {
                    // A new section always starts on its first category, or on null if it has
                    // none.
                    _selectedSection.SelectedCategory = _selectedSection.Categories.FirstOrDefault();
                }

                RaisePropertyChanged(() => SelectedSection);
                RaisePropertyChanged(() => IsDefaultCancelButton);
                RaisePropertyChanged(() => IsDefaultSaveButton);
            }
        }

        public void OnCategorySelected(CategoryViewModel category)
        {
            // Edits in the category being left are saved only if every modified content is valid.
            // Otherwise they stay pending, and no save happens during a rebuild.
            if (!_isSynchronizing && IsValidToSave())
            {
                SaveUnmodifiedContent();
            }
            
            category.LazyInitialize();
            
            SaveCommand.RaiseCanExecuteChanged();
        }

        private void TrySelectPreferedSettings()
        {
            // The preferred category comes from the current workspace view only if it implements
            // IPreferredSettings. It is matched against section keys, so a preference of "Display"
            // selects the section keyed "Display", and otherwise the first section is chosen.
            var preferedSettingsView = _layoutManager.CurrentWorkspace.View as IPreferredSettings;
            var preferredCategory = preferedSettingsView != null ? 
                preferedSettingsView.PreferredCategory() : string.Empty;
            
            SelectedSection = _sections.FirstOrDefault(x => x.GetSectionInternal().Key.Equals(preferredCategory)) 
                ?? _sections.FirstOrDefault();
        }

        private void SynchronizeSections()
        {
            // This must be set before anything else. The SelectedSection setter is a no-op while
            // it is true, so the selection below is assigned through the backing field.
            _isSynchronizing = true;
            // The key and category display name are captured before the rebuild so the selection
            // can be restored afterwards. A selected EmptyCategory counts as no category
            // selection.
            var previousSelectedSection = SelectedSection != null ? SelectedSection.GetSectionInternal().Key : string.Empty;
            var previouseSelectedCategory = SelectedSection != null
                                        && !(SelectedSection.SelectedCategory.GetCategoryInternal() is EmptyCategory)
                    ? SelectedSection.SelectedCategory.DisplayName
                    : string.Empty;
            // OrderHint decides the order in which the sections are displayed.
            var sections = _settingsManager.Sections.OrderBy(it => it.OrderHint).ToList();

            IReadOnlyCollection<SectionViewModel> unwantedSections;
            IReadOnlyCollection<ISection> missingSections;
            IReadOnlyCollection<SectionViewModel> possiblyModifiedSections;

            // Sections are matched by reference to their underlying ISection. The three loops
            // below remove, add or update view models according to the three outputs.
            _sections.SynchronizeWith(sections, (a, b) => a.GetSectionInternal() == b,
                out unwantedSections, out missingSections, out possiblyModifiedSections);

            foreach (var unwantedSection in unwantedSections)
            {
                // Unhooking this handler stops removed sections from triggering further
                // resynchronizations.
                unwantedSection.GetSectionInternal().CategoriesChanged -= SynchronizeSections;
                _sections.Remove(unwantedSection);
            }

            foreach (var missingSection in missingSections)
            {
                _sections.Add(new SectionViewModel(this, missingSection));
                // From now on, a change in this section's categories rebuilds the whole list.
                missingSection.CategoriesChanged += SynchronizeSections;
            }

            foreach (var likelyModified in possiblyModifiedSections)
            {
                likelyModified.Update();
            }

            // Additions are appended at the end, so the collection is reordered to follow the
            // OrderHint order again.
            _sections.OrderByExample(sections, (a, b) => a.GetSectionInternal() == b);

            // This is null if the previously selected section was removed.
            _selectedSection = _sections.FirstOrDefault(it => it.GetSectionInternal().Key == previousSelectedSection);

            if (SelectedSection != null && SelectedSection.Categories.Any())
            {
                // The category is restored by display name, falling back to the first category
                // when the old one is gone.
                SelectedSection.SelectedCategory = SelectedSection.Categories.FirstOrDefault(it => it.DisplayName == previouseSelectedCategory) ??
                                                   SelectedSection.Categories.First();
            }
            else
            {
                // Fallback: the first section that has categories, otherwise the first section,
                // otherwise null.
                _selectedSection = _sections.FirstOrDefault(it => it.Categories.Any()) ?? _sections.FirstOrDefault();

                if (_selectedSection != null)
                {
                    _selectedSection.SelectedCategory = _selectedSection.Categories.FirstOrDefault();
                }
            }

            // The flag is cleared before the notification so that the setter accepts values again.
            _isSynchronizing = false;

            RaisePropertyChanged(() => SelectedSection);
        }

        /// <summary>
        /// CanExecute evaluation is used to refresh which button is the default. Cancel itself is
        /// always allowed.
        /// </summary>
        private bool CanCancel()
        {
            RaisePropertyChanged(() => IsDefaultCancelButton);
            RaisePropertyChanged(() => IsDefaultSaveButton);
            return true;
        }

        private void Cancel()
        {
            // Modified contents are reset rather than saved, so closing discards every pending
            // edit.
            var modifiedContents = AllContents().Where(it => it.IsModified);
            foreach (var modifiedContent in modifiedContents)
            {
                modifiedContent.Reset();
            }

            CloseSettingsExplorer();
        }

        private void CloseSettingsExplorer()
        {
            _closeRequest.Invoke();
        }

        private bool IsSaveButtonEnabled()
        {
            return IsValidToSave();
        }

        private bool IsContentModified()
        {
            return AllContents().Any(it => it.IsModified);
        }

        private bool IsValidToSave()
        {
            // A content that is invalid but unmodified does not block saving.
            return AllContents().Where(it => it.IsModified).All(it => it.IsValid);
        }
        
        public void SaveIfModifiedAndClose()
        {
            SaveUnmodifiedContent();
            CloseSettingsExplorer();
        }
        
        private void SaveUnmodifiedContent()
        {
            // With nothing modified, no restart message is shown and nothing is saved.
            if (!IsContentModified())
            {
                return;
            }

            if (!IsValidToSave())
            {
                // SaveCommand's CanExecute and OnCategorySelected both check validity first, but
                // SaveIfModifiedAndClose is public and can reach this throw directly.
                throw new Exception("Save of settings is not allowed because of invalid settings content.");
            }

            // The restart message is published before any content is saved.
            ShowRestartMessageIfRequired();

            var contentsToSave = AllContents().Where(it => it.IsModified).ToList();
            foreach (var content in contentsToSave)
            {
                content.Save();
            }
        }
        
        private void ShowRestartMessageIfRequired()
        {
            // This considers every content, not only the modified ones, and clears each flag, so
            // each restart request is announced once.
            var requireRestart = AllContents().Where(it2 => it2.IsRestartRequired).ToList();

            if (!requireRestart.Any())
            {
                return;
            }

            foreach (var requireRestartItem in requireRestart)
            {
                requireRestartItem.IsRestartRequired = false;
            }

            _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(
                new ConfirmMessage(Resources.RestartRequiredMessage, null));
        }

        private IEnumerable<VelnoLin.Shell.Contracts.Settings.IContent> AllContents()
        {
            // Contents are flattened across all sections and all of their categories.
            return _sections.SelectMany(it => it.Categories).SelectMany(it => it.AllContents(null));
        }
    }
}
