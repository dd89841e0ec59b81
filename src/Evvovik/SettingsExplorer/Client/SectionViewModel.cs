/*
 * Wraps one settings section, keeps one CategoryViewModel per category sorted by OrderHint, and
 * passes category selection on to the parent explorer view model. Update compares the section's
 * categories with the existing view models by display name. It deinitializes and drops stale view
 * models, adds new ones, then reorders; the constructor runs it once.
 */
namespace Evvovik.SettingsExplorer.Client
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using VelnoLin.Shell.Contracts.Settings;
    using VelnoLin.Tools.Types;
    public class SectionViewModel : NotifyPropertyChangedBase
    {
        private readonly SettingsExplorerViewModel _parent;
        private readonly ISection _section;
        private readonly ObservableCollection<CategoryViewModel> _categories = new ObservableCollection<CategoryViewModel>();
        /// <summary>
        /// Starts as a view model over EmptyCategory, so SelectedCategory is readable before any
        /// selection is made.
        /// </summary>
        private CategoryViewModel _selectedCategory = new CategoryViewModel(new EmptyCategory());

        public SectionViewModel(SettingsExplorerViewModel parent, ISection section)
        {
            _parent = parent;
            _section = section;
            Update();
        }

        public IEnumerable<CategoryViewModel> Categories
        {
            get { return _categories; }
        }

        public string DisplayName
        {
            get { return _section.DisplayName; }
        }

        public String Title
        {
            get { return _section.Title; }
        }
        
        public Uri IconUri
        {
            get { return _section.IconUri; }
        }

        public int OrderHint
        {
            get { return _section.OrderHint; }
        }

        public string Key
        {
            get { return _section.Key; }
        }

        public bool IsModified
        {
            get { return Categories.Any(categroy => categroy.IsModified); }
        }

        public bool IsValid
        {
            // All over an empty sequence is true, so a section without categories counts as valid.
            get { return Categories.All(categroy => categroy.IsValid); }
        }

        public CategoryViewModel SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                // A null value becomes a fresh empty-category view model, so SelectedCategory is
                // never null. The parent is notified before PropertyChanged is raised.
                _selectedCategory = value ?? new CategoryViewModel(new EmptyCategory());
                _parent.OnCategorySelected(_selectedCategory);
                RaisePropertyChanged(() => SelectedCategory);
            }
        }

        /// <inheritdoc />
        internal ISection GetSectionInternal()
        {
            return _section;
        }

        public void Update()
        {
            // OrderBy is stable, so categories with equal OrderHint keep the section's order.
            var source = _section.Categories.OrderBy(it => it.OrderHint).ToList();

            _categories.SynchronizeWith(
                source,
                (a, b) => a.GetCategoryInternal().DisplayName == b.DisplayName,
                out IReadOnlyCollection<CategoryViewModel> toRemove,
                out IReadOnlyCollection<ICategory> toCreate,
                out IReadOnlyCollection<CategoryViewModel> toUpdate);

            // Deinitialize detaches the view model from its contents' change events before it
            // leaves the collection.
            foreach (var it in toRemove)
            {
                it.Deinitialize();
                _categories.Remove(it);
            }

            foreach (var it in toCreate)
            {
                _categories.Add(new CategoryViewModel(it));
            }

            // Reorders by DisplayName against the sorted source. This needs exactly one
            // view model per source category.
            _categories.OrderByExample(source, (a, b) => a.GetCategoryInternal().DisplayName == b.DisplayName);
        }
    }
}
