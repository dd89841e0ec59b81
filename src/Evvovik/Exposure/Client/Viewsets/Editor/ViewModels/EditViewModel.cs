/*
 * Backs the edit mode of a viewset template editor. It holds the template being edited, carries
 * the display toggles (quadrants, grid, crosshairs, snapping) onto it, and exposes the accept,
 * cancel, add, remove and automatic-reorder commands. Assigning CurrentTemplate detaches the
 * previous template and attaches the new one, reapplying the toggles and recomputing the
 * add/remove flags against the item-count limits. Submode is kept in step both ways: this class
 * writes it to the template, and the template's "Submode" change notification copies it back. Mode
 * switches go out through the changeMode callback, and the editor's ModeChanged event is used to
 * pad a template to the minimum item count.
 */
using Evvovik.Exposure.Client.Viewsets.Enums;
using Evvovik.Exposure.Client.Viewsets.EventArgs;
using Evvovik.Exposure.Client.Viewsets.ViewModels;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Exposure.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Evvovik.Exposure.Client.Viewsets.Editor.ViewModels
{
    internal sealed class EditViewModel : ViewModelBase
    {
        /// <summary>
        /// Callback that switches the editor mode; every call site uses ?.Invoke, so with a null
        /// callback the commands still reset state but no mode switch happens.
        /// </summary>
        private readonly Action<Mode> _changeMode;

        private Submode _submode;
        /// <summary>
        /// Held as the concrete TemplateViewModel because the CurrentTemplate setter hard-casts, so
        /// assigning any other ITemplateViewModel implementation throws InvalidCastException.
        /// </summary>
        private TemplateViewModel _currentTemplate;
        private bool _showQuadrants;
        /// <summary>
        /// The toggle fields live here rather than on a template so their values persist across
        /// template switches and are reapplied to each newly attached template.
        /// </summary>
        private bool _showGrid;
        private bool _enableCrosshairs;
        private bool _snapping;
        /// <summary>
        /// Cached flag recomputed only in the CurrentTemplate setter, OnAdd and OnRemove; CanAdd
        /// and CanRemove combine these flags with the Normal-submode check.
        /// </summary>
        private bool _isAddAllowed;
        private bool _isRemoveAllowed;

        /// <summary>
        /// Gets the EditorViewModel.
        /// </summary>
        public EditorViewModel EditorViewModel { get; }

        /// <summary>
        /// Gets or sets the submode.
        /// </summary>
        public Submode Submode
        {
            get { return _submode; }
            set
            {
                // The callback writes the new submode to _currentTemplate, so a template must be
                // attached before this setter runs with a changed value.
                CompareSetRaiseProperty(ref _submode, value, null,
                    () => { _currentTemplate.Submode = value; }, () => Submode);
            }
        }

        /// <summary>
        /// Gets or sets the current template.
        /// </summary>
        public ITemplateViewModel CurrentTemplate
        {
            get { return _currentTemplate; }

            set
            {
                // Re-assigning the same instance returns early, so the current selection and
                // subscriptions are not reset.
                if (value == _currentTemplate)
                {
                    return;
                }

                if (null != _currentTemplate)
                {
                    // These flags are cleared first; if the new value is null they stay false,
                    // which disables Add and Remove.
                    IsAddAllowed = false;
                    IsRemoveAllowed = false;
                    _currentTemplate.Snapping = false;
                    _currentTemplate.EnableCrosshairs = false;
                    _currentTemplate.ShowGrid = false;
                    _currentTemplate.ShowQuadrants = false;
                    // Unsubscribing stops submode changes on a template that is no longer current
                    // from reaching this view model.
                    _currentTemplate.PropertyChanged -= HandlePropertyChanged;
                    _currentTemplate.SelectedViewsetItem = null;
                }

                _currentTemplate = (TemplateViewModel)value;

                if (null != _currentTemplate)
                {
                    // Selects the item with the lowest OrderPosition; FirstOrDefault yields null
                    // when the template has no items.
                    _currentTemplate.SelectedViewsetItem = _currentTemplate.ViewsetItems.OrderBy(item => item.OrderPosition).FirstOrDefault();
                    _currentTemplate.PropertyChanged += HandlePropertyChanged;
                    _currentTemplate.ShowQuadrants = ShowQuadrants;
                    _currentTemplate.ShowGrid = ShowGrid;
                    _currentTemplate.EnableCrosshairs = EnableCrosshairs;
                    _currentTemplate.Snapping = Snapping;
                    // Strict comparisons: a count equal to the minimum disables Remove, and a
                    // count equal to the maximum disables Add.
                    IsRemoveAllowed = _currentTemplate.ViewsetItems.Count > ViewsetDefinitions.MinimumNumberOfTemplateItems;
                    IsAddAllowed = _currentTemplate.ViewsetItems.Count < ViewsetDefinitions.MaximumNumberOfTemplateItems;
                }

                RaisePropertyChanged(() => CurrentTemplate);
            }
        }

        /// <summary>
        /// Gets the maximum length of a name.
        /// </summary>
        public int MaximumLengthName => SettingsAdapter.MaximumLengthName;

        /// <summary>
        /// Gets the maximum length of a description.
        /// </summary>
        public int MaximumLengthDescription => SettingsAdapter.MaximumLengthDescription;

        /// <summary>
        /// Gets or sets whether the quadrants are shown.
        /// </summary>
        public bool ShowQuadrants
        {
            get { return _showQuadrants; }
            // The value is stored even when no template is attached and is pushed to the current
            // template if there is one; the setter applies the same value again on the next
            // switch.
            set { CompareSetRaiseProperty(ref _showQuadrants, value, null, null, () => ShowQuadrants, () => { if (null != CurrentTemplate) { CurrentTemplate.ShowQuadrants = value; } }, null); }
        }

        /// <summary>
        /// Gets or sets whether the grid is shown.
        /// </summary>
        public bool ShowGrid
        {
            get { return _showGrid; }
            set { CompareSetRaiseProperty(ref _showGrid, value, null, null, () => ShowGrid, () => { if (null != CurrentTemplate) { CurrentTemplate.ShowGrid = value; } }, null); }
        }

        /// <summary>
        /// Gets or sets whether the crosshairs are enabled.
        /// </summary>
        public bool EnableCrosshairs
        {
            get { return _enableCrosshairs; }
            set { CompareSetRaiseProperty(ref _enableCrosshairs, value, null, null, () => EnableCrosshairs, () => { if (null != CurrentTemplate) { CurrentTemplate.EnableCrosshairs = value; } }, null); }
        }

        /// <summary>
        /// Gets or sets whether the cells snap to automatically.
        /// </summary>
        public bool Snapping
        {
            get { return _snapping; }
            set { CompareSetRaiseProperty(ref _snapping, value, null, null, () => Snapping, () => { if (null != CurrentTemplate) { CurrentTemplate.Snapping = value; } }, null); }
        }

        /// <summary>
        /// Gets or sets whether adding is allowed.
        /// </summary>
        public bool IsAddAllowed
        {
            get { return _isAddAllowed; }
            set { CompareSetRaiseProperty(ref _isAddAllowed, value, () => IsAddAllowed); }
        }

        /// <summary>
        /// Gets or sets whether removing is allowed.
        /// </summary>
        public bool IsRemoveAllowed
        {
            get { return _isRemoveAllowed; }
            set { CompareSetRaiseProperty(ref _isRemoveAllowed, value, () => IsRemoveAllowed); }
        }

        /// <summary>
        /// Gets the accept command.
        /// </summary>
        public IFenterixUICommand Accept { get; }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        public IFenterixUICommand Cancel { get; }

        /// <summary>
        /// Gets the add command.
        /// </summary>
        public IFenterixUICommand Add { get; }

        /// <summary>
        /// Gets the remove command.
        /// </summary>
        public IFenterixUICommand Remove { get; }

        /// <summary>
        /// Gets the automatic reorder command.
        /// </summary>
        public IFenterixUICommand AutomaticReorder { get; }

        /// <summary>
        /// Add and Remove get can-execute predicates, while Accept, Cancel and AutomaticReorder are
        /// always executable.
        /// </summary>
        public EditViewModel(EditorViewModel editorViewModel, Action<Mode> changeMode)
        {
            EditorViewModel = editorViewModel;
            _changeMode = changeMode;
            // Assigned to the field directly, because the Submode setter's callback dereferences
            // _currentTemplate, which is still null here.
            _submode = Submode.Normal;
            // No template exists yet, so these setters only store the values, and the
            // CurrentTemplate setter applies them later.
            ShowQuadrants = true;
            ShowGrid = true;
            EditorViewModel.ModeChanged += HandleModeChanged;

            Accept = new FenterixUICommand(OnAccept);
            Cancel = new FenterixUICommand(OnCancel);
            Add = new FenterixUICommand(OnAdd, CanAdd);
            Remove = new FenterixUICommand(OnRemove, CanRemove);
            AutomaticReorder = new FenterixUICommand(OnAutomaticReorder);
        }

        /// <summary>
        /// Builds a new item for the given template without adding it. Its OrderPosition is one
        /// past the current count, its bounds are the template's TotalSize, and its z-index is one
        /// above the highest existing one. It is placed one grid cell down and right of the
        /// selected item, or centred in an empty template, and is then pulled back inside the
        /// bounds.
        /// </summary>
        private static ITemplateItemViewModel CreateTemplateItem(ITemplateViewModel template)
        {
            var viewsetItem = new TemplateItemViewModel(false)
            {
                MediaDescriptorLogicalName = SettingsAdapter.XRay2DType,
                OrderPosition = template.ViewsetItems.Count + 1,
                MaximumSize = template.TotalSize
            };

            // Max throws on an empty sequence, so the z-index is only raised when items exist.
            if (template.ViewsetItems.Any())
            {
                var maximumZIndex = template.ViewsetItems.Max(item => item.ZIndex);
                // Keeps int.MaxValue instead of adding 1, which would overflow to int.MinValue and
                // put the new item at the bottom.
                viewsetItem.ZIndex = int.MaxValue == maximumZIndex ? maximumZIndex : maximumZIndex + 1;
            }

            // Default position comes from the new item's own frame and is used when items exist
            // but none is selected.
            var topLeftCorner = viewsetItem.Frame.Location;

            if (null != template.SelectedViewsetItem)
            {
                topLeftCorner = new Point(template.SelectedViewsetItem.Frame.X + ViewsetDefinitions.GridCellWidth,
                    template.SelectedViewsetItem.Frame.Y + ViewsetDefinitions.GridCellHeight);
            }
            else if (!template.ViewsetItems.Any())
            {
                // Example: bounds 1000×800 and frame 200×100 give a top-left corner of (400, 350).
                topLeftCorner = new Point((viewsetItem.MaximumSize.Width - viewsetItem.Frame.Width) / 2, (viewsetItem.MaximumSize.Height - viewsetItem.Frame.Height) / 2);
            }

            // Each axis is clamped separately. Example: width 1000, frame width 200, cell width 50
            // and X 900 give 900 + 200 > 1000, so X becomes max(0, 1000 − 200 − 50) = 750.
            topLeftCorner = new Point(
                topLeftCorner.X + viewsetItem.Frame.Width > viewsetItem.MaximumSize.Width ? Math.Max(0, viewsetItem.MaximumSize.Width - viewsetItem.Frame.Width - ViewsetDefinitions.GridCellWidth) : topLeftCorner.X,
                topLeftCorner.Y + viewsetItem.Frame.Height > viewsetItem.MaximumSize.Height ? Math.Max(0, viewsetItem.MaximumSize.Height - viewsetItem.Frame.Height - ViewsetDefinitions.GridCellHeight) : topLeftCorner.Y);

            viewsetItem.Frame = new Rect(topLeftCorner, viewsetItem.Frame.Size);

            return viewsetItem;
        }

        /// <summary>
        /// Each added item becomes the selection, so the next one is placed one grid cell down and
        /// right of it, giving a diagonal cascade; z-indices are rearranged once after the loop.
        /// </summary>
        private static void EnsureMinimumNumberOfTemplateItems(ITemplateViewModel template)
        {
            while (ViewsetDefinitions.MinimumNumberOfTemplateItems > template.ViewsetItems.Count)
            {
                template.ViewsetItems.Add(CreateTemplateItem(template));
                template.SelectedViewsetItem = template.ViewsetItems.Last();
            }

            template.RearrangeZIndices();
        }

        /// <summary>
        /// Without modifications it simply detaches the template and leaves. A modified template is
        /// accepted when no other template has its name, or, in Edit mode, when the single match
        /// has the same associated media descriptor name, meaning it is the template being edited.
        /// Any other duplicate shows a dialog, and the editor stays in edit mode.
        /// </summary>
        private void OnAccept()
        {
            Submode = Submode.Normal;

            if (CurrentTemplate.IsViewsetModified)
            {
                var nameDuplicates = EditorViewModel.AdministrationViewModel.GetNameDuplicates(CurrentTemplate.Name);

                if (0 == nameDuplicates.Count || (Mode.Edit == EditorViewModel.Mode && 1 == nameDuplicates.Count && nameDuplicates[0].AssociatedMediaDescriptorName == CurrentTemplate.AssociatedMediaDescriptorName))
                {
                    // In this branch CurrentTemplate stays set; only the unmodified branch clears
                    // it before switching.
                    _changeMode?.Invoke(Mode.Administration);
                    return;
                }

                // A single OK option is offered and the mode is left unchanged, so the user can
                // rename and accept again.
                EditorViewModel.DialogService.ShowOptionsDialog(new OptionsDialogData(Resources.Properties.Resources.ViewsetTemplateEditorTemplateNameDuplicateTitle, string.Format(CultureInfo.CurrentUICulture, Resources.Properties.Resources.ViewsetTemplateEditorTemplateNameDuplicateMessageFormat, CurrentTemplate.Name), new List<Option> { new Option(BasicResources.Ok) }));
            }
            else
            {
                CurrentTemplate = null;
                _changeMode?.Invoke(Mode.Administration);
            }
        }

        /// <summary>
        /// Skips the duplicate check: the template is detached and the editor returns to
        /// Administration at once.
        /// </summary>
        private void OnCancel()
        {
            Submode = Submode.Normal;
            CurrentTemplate = null;
            _changeMode?.Invoke(Mode.Administration);
        }

        private void OnAdd()
        {
            CurrentTemplate.ViewsetItems.Add(CreateTemplateItem(CurrentTemplate));
            // Flags are recomputed after the add, so the new item counts toward the maximum.
            IsAddAllowed = CurrentTemplate.ViewsetItems.Count < ViewsetDefinitions.MaximumNumberOfTemplateItems;
            IsRemoveAllowed = CurrentTemplate.ViewsetItems.Count > ViewsetDefinitions.MinimumNumberOfTemplateItems;
            CurrentTemplate.SelectedViewsetItem = CurrentTemplate.ViewsetItems.Last();
            CurrentTemplate.RearrangeZIndices();
        }

        private bool CanAdd()
        {
            return IsAddAllowed && Submode.Normal == Submode;
        }

        /// <summary>
        /// Does nothing without a selection. Otherwise it removes the selected item, closes the gap
        /// in OrderPosition and selects its successor. Example: with positions 1–4, removing 2
        /// renumbers 3 and 4 to 2 and 3 and selects the new 2; removing 4 finds nothing at 4 and
        /// selects 3.
        /// </summary>
        private void OnRemove()
        {
            var templateItem = CurrentTemplate.SelectedViewsetItem;

            if (null == templateItem)
            {
                return;
            }

            CurrentTemplate.ViewsetItems.Remove(templateItem);
            IsRemoveAllowed = CurrentTemplate.ViewsetItems.Count > ViewsetDefinitions.MinimumNumberOfTemplateItems;
            IsAddAllowed = CurrentTemplate.ViewsetItems.Count < ViewsetDefinitions.MaximumNumberOfTemplateItems;

            // The query is lazy and first runs in the foreach after the removal, so the removed
            // item is not renumbered.
            var itemsToLower = CurrentTemplate.ViewsetItems.Where(item => item.OrderPosition > templateItem.OrderPosition);

            foreach (var item in itemsToLower)
            {
                item.OrderPosition--;
            }

            CurrentTemplate.SelectedViewsetItem = CurrentTemplate.ViewsetItems.FirstOrDefault(item => item.OrderPosition == templateItem.OrderPosition) ?? CurrentTemplate.ViewsetItems.FirstOrDefault(item => item.OrderPosition == templateItem.OrderPosition - 1);
        }

        private bool CanRemove()
        {
            return IsRemoveAllowed && Submode.Normal == Submode;
        }

        /// <summary>
        /// Renumbers OrderPosition from 1 in reading order, picking the item with the smallest Y,
        /// then the smallest X, each round. Example: items at (100,0), (0,0) and (0,50) get 2, 1
        /// and 3. Coordinates are compared exactly, so a Y that is one unit lower wins regardless
        /// of X.
        /// </summary>
        private void OnAutomaticReorder()
        {
            Submode = Submode.Normal;

            var templateItemsToReorder = CurrentTemplate.ViewsetItems.ToList();
            var counter = 0;

            while (templateItemsToReorder.Any())
            {
                counter++;
                var item = templateItemsToReorder.OrderBy(i => i.Frame.Y).ThenBy(i => i.Frame.X).First();

                item.OrderPosition = counter;
                templateItemsToReorder.Remove(item);
            }
        }

        /// <summary>
        /// Only the Administration-to-Creation switch pads the template, and it relies on a
        /// template already being attached at that point.
        /// </summary>
        private void HandleModeChanged(object sender, ModeChangedEventArgs e)
        {
            if ((Mode.Administration == e.OldValue) && (Mode.Creation == e.NewValue))
            {
                EnsureMinimumNumberOfTemplateItems(_currentTemplate);
            }
        }

        private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The literal must match the template's property name; otherwise submode changes made
            // on the template are not mirrored here or into CanAdd and CanRemove.
            if ("Submode" == e.PropertyName)
            {
                Submode = _currentTemplate.Submode;
            }
        }
    }
}
