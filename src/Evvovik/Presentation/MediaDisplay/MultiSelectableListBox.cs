/*
 * A ListBox that mirrors its own SelectedItems and a bindable ObservableCollection of
 * IMediaFrameViewModel objects in both directions. Selection made in the ListBox flows through
 * OnSelectionChanged into the collection. Edits to the collection flow through its
 * CollectionChanged handler into SelectedItems. The shared IsSynchronizingSelection flag is set
 * while one side writes to the other, so the change event raised by that write is ignored instead
 * of echoing back. Mirroring from the ListBox side runs only in Extended selection mode.
 */
namespace Evvovik.Presentation.MediaDisplay
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using VelnoLin.Presentation.Model.Contracts.MediaFrame;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Exceptions;

    public class MultiSelectableListBox : ListBox
    {
        #region Public Properties

        public static readonly DependencyProperty SelectedMediaFrameViewModelsProperty = DependencyPropertyUtil.Register((MultiSelectableListBox e) => e.SelectedMediaFrameViewModels, OnSelectedMediaFrameViewModelsChanged);

        static MultiSelectableListBox()
        {
            // Makes theme style lookup use this type as its key, so a default style defined for
            // MultiSelectableListBox applies instead of the plain ListBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiSelectableListBox), new FrameworkPropertyMetadata(typeof(MultiSelectableListBox)));
        }

        #endregion Public Properties

        #region Public Methods and Operators

        public ObservableCollection<IMediaFrameViewModel> SelectedMediaFrameViewModels
        {
            get
            { 
                return (ObservableCollection<IMediaFrameViewModel>)GetValue(SelectedMediaFrameViewModelsProperty);
            }

            set
            {
                SetValue(SelectedMediaFrameViewModelsProperty, value);
            }
        }

        #endregion Public Methods and Operators

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Other selection modes return here before the base call, so nothing is mirrored for
            // them.
            if (SelectionMode != SelectionMode.Extended)
            {
                return;
            }

            // Selection changes caused by the collection handler writing to SelectedItems end
            // here, so they are not copied back into the collection.
            if (IsSynchronizingSelection)
            {
                return;
            }

            base.OnSelectionChanged(e);

            // Set before touching the collection, because each Add or Remove below raises
            // CollectionChanged and the flag makes that handler return at once.
            IsSynchronizingSelection = true;
            foreach (object itemListBox in Items)
            {
                // Items that are not media frame view models are skipped and never enter the
                // collection.
                IMediaFrameViewModel itemMediaFrameViewModel = itemListBox as IMediaFrameViewModel;
                if (itemMediaFrameViewModel != null)
                {
                    // Only differences are written: an item whose state already matches on both
                    // sides is left alone, so it is not added twice.
                    if (SelectedItems.Contains(itemListBox) && !SelectedMediaFrameViewModels.Contains(itemListBox))
                    {
                        // Item selected in ListBox but not in list of selected objects, sync both
                        SelectedMediaFrameViewModels.Add(itemMediaFrameViewModel);
                    }
                    else if (!SelectedItems.Contains(itemListBox) && SelectedMediaFrameViewModels.Contains(itemMediaFrameViewModel))
                    {
                        // Item deselected in ListBox but is in list of selected objects still, sync both
                        SelectedMediaFrameViewModels.Remove(itemMediaFrameViewModel);                       
                    }
                }
            }

            IsSynchronizingSelection = false;
        }

        // Synchronize list of selected media frame view models to ListBox
        private static void OnSelectedMediaFrameViewModelsChanged(MultiSelectableListBox listBox, ObservableCollection<IMediaFrameViewModel> oldCollection, ObservableCollection<IMediaFrameViewModel> newCollection)
        {
            // Unsubscribed first, so the old collection no longer drives the ListBox selection.
            if (oldCollection != null)
            {
                // unsubscribe from old stuff
                oldCollection.CollectionChanged -= listBox.SelectedMediaFrameViewModelCollectionChanged;
            }

            if (newCollection != null)
            {
                // subscribe to new stuff
                if (oldCollection != null)
                {
                    // Old items are appended while the new collection is not yet subscribed, so
                    // these adds do not touch SelectedItems; old {A, B} and new {C} leave the new
                    // collection as {C, A, B}.
                    foreach (IMediaFrameViewModel itemMediaFrameViewModel in oldCollection)
                    {
                        // update the new selection collection
                        newCollection.Add(itemMediaFrameViewModel);
                    }
                }

                // From here on, edits to the new collection drive the ListBox selection.
                newCollection.CollectionChanged += listBox.SelectedMediaFrameViewModelCollectionChanged;
            }
        }

        // Listen to changes of the SelectedViewModels collection
        private void SelectedMediaFrameViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (IsSynchronizingSelection)
            {
                return;
            }

            IsSynchronizingSelection = true;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    // A Reset carries no item list, so the whole ListBox selection is dropped.
                    SelectedItems.Clear();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (IMediaFrameViewModel itemMediaFrameViewModel in e.OldItems.Cast<IMediaFrameViewModel>())
                    {
                        // Walks backward so RemoveAt does not shift entries not yet visited; every
                        // matching entry is removed, not only the first.
                        for (int itemIndex = SelectedItems.Count - 1; itemIndex >= 0; itemIndex--)
                        {
                            if (SelectedItems[itemIndex] == itemMediaFrameViewModel)
                            {
                                SelectedItems.RemoveAt(itemIndex);
                            }
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Add:
                {
                    // Gathers the new items in the order they appear in Items and leaves out any
                    // that Items does not hold; with Items [A, B, C] and new items [C, A],
                    // SelectedItems gets A then C.
                    List<object> added = new List<object>();
                    foreach (var item in Items)
                    {
                        added.AddRange(e.NewItems.Cast<IMediaFrameViewModel>().Where(itemToAdd => itemToAdd == item));
                    }

                    foreach (var item in added)
                    {
                        SelectedItems.Add(item);
                    }

                    break;
                }
                default:
                    // Replace and Move actions end here with an exception.
                    throw new FenterixInvalidOperationException(e.Action + " is not supported by the collection of selected media frame models.");
            }

            IsSynchronizingSelection = false;
        }

        private void SynchronizeSelections()
        {
            foreach (object itemListBox in Items)
            {
                IMediaFrameViewModel itemMediaFrameViewModel = itemListBox as IMediaFrameViewModel;
                if (itemMediaFrameViewModel != null)
                {
                    ListBoxItem selectedItem = ItemContainerGenerator.ContainerFromItem(itemListBox) as ListBoxItem;
                    if (selectedItem != null)
                    {
                        selectedItem.IsSelected = SelectedMediaFrameViewModels.Contains(itemMediaFrameViewModel);
                    }
                }
            }

            Focus();
            IsSynchronizingSelection = false;
        }

        /// <summary>
        /// True while one side is being written from the other; both change handlers check it first
        /// and return when it is set.
        /// </summary>
        private bool IsSynchronizingSelection { get; set; }
    }
}
