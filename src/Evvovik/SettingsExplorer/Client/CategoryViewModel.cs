/*
 * Presents one settings category as up to three contents (station-specific, global and undefined),
 * tracks which one is selected and combines their modified, valid and restart flags. AllContents
 * gathers the non-null contents in that fixed order and can apply an action to each.
 * LazyInitialize resets the contents, subscribes to their change notifications and selects the
 * first one; Deinitialize unsubscribes, and Save saves each content. A change on any content
 * re-raises IsModified and IsValid so bound views refresh.
 */
namespace Evvovik.SettingsExplorer.Client
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using VelnoLin.Shell.Contracts.Settings;
    using VelnoLin.Tools.Types;

    public class CategoryViewModel : NotifyPropertyChangedBase
    {
        private readonly ICategory _category;
        /// <summary>
        /// Set by the first full LazyInitialize and never cleared, so later calls only reset
        /// contents, and only when the category asks for it.
        /// </summary>
        private bool _isInitialized;

        /// <summary>Initializes a new instance of the <see cref="CategoryViewModel" /> class.</summary>
        /// <param name="category">Category to be associated with this view model.</param>
        public CategoryViewModel(ICategory category)
        {
            _category = category;
        }

        /// <inheritdoc />
        public string Key
        {
            get { return _category.Key; }
        }

        /// <inheritdoc />
        public string DisplayName
        {
            get { return _category.DisplayName; }
        }

        /// <inheritdoc />
        public int OrderHint
        {
            get { return _category.OrderHint; }
        }

        /// <inheritdoc />
        public bool IsModified
        {
            get { return AllContents().Any(it => it.IsModified); }
        }

        /// <inheritdoc />
        public bool IsValid
        {
            get { return AllContents().Where(it => it != null).All(it => it.IsValid); }
        }

        /// <inheritdoc />
        public bool IsRestartRequired
        {
            get { return AllContents().Any(it => it.IsRestartRequired); }
        }

        /// <inheritdoc />
        public IContent StationSpecificContent
        {
            get { return _category.StationSpecificContent; }
        }

        /// <inheritdoc />
        public IContent GlobalContent
        {
            get { return _category.GlobalContent; }
        }

        /// <inheritdoc />
        public IContent UndefinedContent
        {
            get { return _category.UndefinedContent; }
        }

        /// <inheritdoc />
        public bool StationSpecificContentEnabled
        {
            get { return _category.StationSpecificContent != null; }
        }

        /// <inheritdoc />
        public bool GlobalContentEnabled
        {
            get { return _category.GlobalContent != null; }
        }

        /// <inheritdoc />
        public bool UndefinedContentEnabled
        {
            get { return _category.UndefinedContent != null; }
        }

        /// <inheritdoc />
        public bool StationSpecificContentSelected
        {
            get
            {
                // The null check stops a category that lacks station-specific content from
                // reporting it selected while SelectedContent is also null, since null == null
                // would be true; the same holds for the other two getters.
                return SelectedContent != null && SelectedContent == _category.StationSpecificContent;
            }

            // Setting false does not just clear this content: SelectContent ignores the content in
            // that case and installs an EmptyContent, whichever content was selected.
            set { SelectContent(value, _category.StationSpecificContent); }
        }

        /// <inheritdoc />
        public bool GlobalContentSelected
        {
            get { return SelectedContent != null && SelectedContent == _category.GlobalContent; }
            set { SelectContent(value, _category.GlobalContent); }
        }

        /// <inheritdoc />
        public bool UndefinedContentSelected
        {
            get { return SelectedContent != null && SelectedContent == _category.UndefinedContent; }
            set { SelectContent(value, _category.UndefinedContent); }
        }

        /// <inheritdoc />
        public Visibility GlobalContentVisibility
        {
            get { return _category.GlobalContent == null ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <inheritdoc />
        public Visibility StationSpecificContentVisibility
        {
            get { return _category.StationSpecificContent == null ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <inheritdoc />
        public Visibility UndefinedContentVisibility
        {
            get { return _category.UndefinedContent == null ? Visibility.Collapsed : Visibility.Visible; }
        }

        public IContent SelectedContent { get; private set; }

        /// <summary>
        /// The key under which the page of the selected content registered its help: its layoutable view's description,
        /// the full type name of its view. Empty while no content is selected.
        /// </summary>
        public string HelpKey
        {
            get { return SelectedContent?.View?.GetType().FullName ?? string.Empty; }
        }

        /// <inheritdoc />
        internal ICategory GetCategoryInternal()
        {
            return _category;
        }

        /// <inheritdoc />
        public void LazyInitialize()
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            if (_isInitialized && AllContents().Any(it => it.View != null))
            {
                // Here the category was initialized and at least one content has a view, so the
                // current state is kept, and contents are reset only if ResetOnActivation is true.
                // Otherwise the full initialization below runs, including when no content has a
                // view yet.
                if (_category.ResetOnActivation)
                {
                    AllContents(it => it.Reset());
                }

                return;
            }

            _isInitialized = true;
            AllContents(it => it.Reset());

            // The cast requires every content to implement INotifyPropertyChanged; a content that
            // does not makes this throw InvalidCastException.
            AllContents(it => ((INotifyPropertyChanged)it).PropertyChanged += UndefinedContentPropertyChanged);
            // Picks the first non-null content in station-specific, global, undefined order. With
            // none, FirstOrDefault yields null, SelectedContent becomes null and HelpKey is empty.
            SelectContent(true, AllContents().FirstOrDefault());
        }

        /// <inheritdoc />
        public void Save()
        {
            AllContents(it => it.Save());
        }

        /// <inheritdoc />
        public void Deinitialize()
        {
            // Leaves _isInitialized set, so a later LazyInitialize takes the early path when a
            // content already has a view.
            AllContents(it => ((INotifyPropertyChanged)it).PropertyChanged -= UndefinedContentPropertyChanged);
        }

        private void SelectContent(bool isSelected, IContent content)
        {
            // Deselecting yields an EmptyContent rather than null, so its View and flags stay
            // readable; only the SelectedContent change is raised.
            SelectedContent = isSelected ? content : new EmptyContent();
            RaisePropertyChanged(() => SelectedContent);
        }

        public IEnumerable<IContent> AllContents(System.Action<IContent> action = null)
        {
            // Keeps the fixed order station-specific, global, undefined and drops nulls. For
            // example, with only global and undefined set, the list has two items, global first.
            var enumStat = new[] {_category.StationSpecificContent, _category.GlobalContent, _category.UndefinedContent}.Where(it => it != null);
            // ToList evaluates once, so the action runs before the method returns, and callers get
            // a snapshot list.
            var enumerable = enumStat.ToList();
            if (action != null)
                foreach (var x in enumerable)
                {
                    action(x);
                }
            return enumerable;
        }

        private void UndefinedContentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on any content re-raises IsModified and IsValid;
            // IsRestartRequired is not re-raised here.
            RaisePropertyChanged(() => IsModified);
            RaisePropertyChanged(() => IsValid);
        }
    }
}
