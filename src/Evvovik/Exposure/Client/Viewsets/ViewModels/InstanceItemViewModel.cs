/*
 * A view model for one image slot in an instance viewset. It takes its Submode from the parent
 * InstanceViewModel and recomputes sensor guidance whenever the orientation or the anatomic
 * regions change. When the orientation moves between the horizontal and vertical groups, it swaps
 * the frame's width and height. In Swapping mode it lets sibling slots exchange images by drag and
 * drop. PreviewMouseDown marks the candidate on the parent, and MouseMove starts a blocking
 * DoDragDrop once the mouse has moved far enough. DragEnter and DragLeave preview the exchange,
 * and Drop commits it by swapping ImageGuids. The parent holds the shared drag state:
 * ViewsetItemToStartDragFor, ViewsetItemDragSource, DraggingImage and IsDropValid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Tools;
using Evvovik.Exposure.Client.Viewsets.Enums;
using Evvovik.Exposure.Common.Viewsets;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Exposure.Client.Viewsets.ViewModels
{
    internal class InstanceItemViewModel : RenderingItemViewModel, IInstanceItemViewModel
    {
        #region Members

        /// <summary>
        /// Mirrors the parent's Submode. Only Submode.Swapping turns on AllowDrop and lets
        /// MouseMove start a drag.
        /// </summary>
        private Submode _submode;
        private ImageSource _sensorGuidance;
        private Size _maximumSize;
        private bool _isOdontogramEnabled;
        private bool _isRestorationEnabled;
        private bool _showLabels;
        private ContextMenu _contextMenu;
        /// <summary>
        /// Mouse position captured in PreviewMouseDown, against which MouseMove measures the drag
        /// threshold.
        /// </summary>
        private Point _startPosition;
        /// <summary>
        /// The image this slot showed before DragEnter replaced it with the dragged image.
        /// DragLeave restores it.
        /// </summary>
        private ImageSource _dragDropBackupImage;
        /// <summary>
        /// Window that follows the cursor during a drag. MouseMove creates it, GiveFeedback moves
        /// it, and it is closed once DoDragDrop returns.
        /// </summary>
        private Window _dragDropFeedbackItem;
        #endregion
        
        #region Properties

        /// <summary>
        /// Snapshot of the anatomic regions, taken when IsRestorationEnabled becomes true and
        /// cleared to null when it becomes false. Restore reads it.
        /// </summary>
        protected IList<IAnatomicRegion> Backup { get; set; }
        #endregion

        #region Constructors
        public InstanceItemViewModel(string mediaDescriptorLogicalName, SensorOrientation sensorOrientation, Rect frame, int orderPosition, Guid imageGuid, ImageSource image, Size maximumSize, IEnumerable<IAnatomicRegion> anatomicRegions) : base(mediaDescriptorLogicalName, sensorOrientation, frame, orderPosition, imageGuid, image, anatomicRegions)
        {
            // Guidance is derived from the orientation and regions already set by the base
            // constructor, together with the configured sensor holder system.
            _sensorGuidance = SensorGuidanceExtensions.TryGetSensorGuidance(SensorOrientation, SettingsAdapter.SensorHolderSystem, AnatomicRegions);
            _maximumSize = maximumSize;
            // Odontogram and labels start enabled, while restoration starts disabled.
            _isOdontogramEnabled = true;
            _showLabels = true;
            IsSelectable = true;
        }
        #endregion


        #region Methods

        /// <summary>
        /// Returns true only when the drag payload holds an object of this view's runtime type and
        /// that view's view model has the same non-null parent as this item. MouseMove passes the
        /// view itself as the payload, so drags between different instances are ignored.
        /// </summary>
        private bool HasSameDragDropParent(ViewsetItemView view, DragEventArgs data)
        {
            var type = view.GetType();

            if (data == null || (!data.Data.GetDataPresent(type)))
                return false;

            return Parent != null && Parent == ((ViewsetItemView)data.Data.GetData(type)).ViewModel?.Parent;
        }

        protected void PerformFrameUpdateConditionally(SensorOrientation previousOrientation)
        {
            // An empty MaximumSize or an Undefined orientation on either side leaves the frame
            // untouched, because there is no bound or direction to rotate against.
            if (Size.Empty == MaximumSize || previousOrientation == SensorOrientation.Undefined || SensorOrientation == SensorOrientation.Undefined)
                return;
            // Skip when the orientation stays within the same group (the horizontal HorizontalLeft/HorizontalRight
            // or the vertical VerticalBottom/VerticalTop), or when the frame already has the shape of the new group: wide
            // for rotated, tall for normal. Only a group change on a frame that still has the old
            // aspect swaps width and height.
            if (((SensorOrientation.HorizontalRight == previousOrientation || SensorOrientation.HorizontalLeft == previousOrientation) ? (SensorOrientation.HorizontalRight == SensorOrientation || SensorOrientation.HorizontalLeft == SensorOrientation) : (SensorOrientation.VerticalBottom == SensorOrientation || SensorOrientation.VerticalTop == SensorOrientation)) || ((SensorOrientation.HorizontalRight == SensorOrientation || SensorOrientation.HorizontalLeft == SensorOrientation) && Frame.Width > Frame.Height) || ((SensorOrientation.VerticalBottom == SensorOrientation || SensorOrientation.VerticalTop == SensorOrientation) && Frame.Height > Frame.Width))
                return;
            // Example: frame 100x200 at (50,0), MaximumSize 300x150, orientation changes from
            // vertical to horizontal. The new size is (min(200,300), min(100,150)) = 200x100.
            var newSize = new Size(Frame.Height > MaximumSize.Width ? MaximumSize.Width : Frame.Height, Frame.Width > MaximumSize.Height ? MaximumSize.Height : Frame.Width);
            // Shifts the origin so the rotated rectangle keeps the old centre. For the example,
            // pos = (50 + (100-200)/2, 0 + (200-100)/2) = (0,50), and the centre stays at
            // (100,100).
            var pos = new Point(Frame.X + (Frame.Width - Frame.Height) / 2.0, Frame.Y + (Frame.Height - Frame.Width) / 2.0);
            // A negative coordinate is clamped to 0. An edge past MaximumSize is pulled back so it
            // meets the bound, but never below 0. For the example, 0+200 ≤ 300 and 50+100 ≤ 150,
            // so the frame becomes (0,50,200,100).
            Frame = new Rect(pos.X < 0.0 ? 0.0 : pos.X + newSize.Width > MaximumSize.Width ? Math.Max(0.0, MaximumSize.Width - newSize.Width) : pos.X, pos.Y < 0.0 ? 0.0 : pos.Y + newSize.Height > MaximumSize.Height ? Math.Max(0.0, MaximumSize.Height - newSize.Height) : pos.Y, newSize.Width, newSize.Height);
        }

        /// <summary>
        /// Reacts only to Submode changes raised by this item's own parent, and only when that
        /// parent is an InstanceViewModel.
        /// </summary>
        protected override void HandleParentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var viewModel = Parent as InstanceViewModel;
            if (Parent != sender || viewModel == null || "Submode" != e.PropertyName)
                return;
            Submode = viewModel.Submode;
            AllowDrop = Submode.Swapping == Submode;
        }

        protected override void UpdateOnAnatomicRegionsCollectionChanged()
        {
            // Region changes can change which guidance image applies, so it is recomputed from the
            // current orientation.
            SensorGuidance = SensorGuidanceExtensions.TryGetSensorGuidance(SensorOrientation, SettingsAdapter.SensorHolderSystem, AnatomicRegions);
        }
        #endregion

        #region IInstanceItemViewModel

        public Submode Submode
        {
            get { return _submode; }
            set { CompareSetRaiseProperty(ref _submode, value, () => Submode); }
        }

        public new IInstanceViewModel Parent
        {
            get { return (IInstanceViewModel) base.Parent; }
            set
            {
                // Pulls Submode and AllowDrop from the new parent at once, so the item matches the
                // parent before any property-changed notification arrives.
                base.Parent = value;
                var baseParent = base.Parent as InstanceViewModel;
                if (baseParent == null)
                    return;
                Submode = baseParent.Submode;
                AllowDrop = Submode.Swapping == Submode;
            }
        }

        public new SensorOrientation SensorOrientation
        {
            get { return base.SensorOrientation; }
            protected set
            {
                // The old orientation is captured before assignment so the frame update knows
                // which group it left. Setting the same value does nothing.
                var thisOrientation = base.SensorOrientation;
                base.SensorOrientation = value;
                if (thisOrientation == base.SensorOrientation)
                    return;
                // Guidance is refreshed before the frame is reshaped. Both steps use the
                // orientation just stored.
                SensorGuidance = SensorGuidanceExtensions.TryGetSensorGuidance(SensorOrientation, SettingsAdapter.SensorHolderSystem, AnatomicRegions);
                PerformFrameUpdateConditionally(thisOrientation);
            }
        }

        public new Guid ImageGuid
        {
            get { return base.ImageGuid; }
            set { base.ImageGuid = value; }
        }

        public new ImageSource Image
        {
            get { return base.Image; }
            set { base.Image = value; }
        }

        public ImageSource SensorGuidance
        {
            get { return _sensorGuidance; }
            protected set
            {
                // A change of guidance marks the item as modified through the onValueChanged
                // callback, and so does a change of MaximumSize.
                CompareSetRaiseProperty(ref _sensorGuidance, value, () => SensorGuidance, onValueChanged: () => IsModified = true);
            }
        }

        public Size MaximumSize
        {
            get { return _maximumSize; }
            protected set
            {
                CompareSetRaiseProperty(ref _maximumSize, value, () => MaximumSize, onValueChanged: () => IsModified = true);
            }
        }

        public bool IsOdontogramEnabled
        {
            get { return _isOdontogramEnabled; }
            set { CompareSetRaiseProperty(ref _isOdontogramEnabled, value, () => IsOdontogramEnabled); }
        }

        public bool IsRestorationEnabled
        {
            get { return _isRestorationEnabled; }
            set { CompareSetRaiseProperty(ref _isRestorationEnabled, value, null, () =>
            {
                // Turning restoration on copies the current regions so that later edits can be
                // undone. Turning it off drops the copy.
                Backup = _isRestorationEnabled ? new List<IAnatomicRegion>(AnatomicRegions) : null;
            },() => IsRestorationEnabled); }
        }

        public bool ShowLabels
        {
            get { return _showLabels; }
            set { CompareSetRaiseProperty(ref _showLabels, value, () => ShowLabels); }
        }

        public ContextMenu ContextMenu
        {
            get { return _contextMenu; }
            protected set { CompareSetRaiseProperty(ref _contextMenu, value, () => ContextMenu); }
        }

        IRenderingViewModel IRenderingItemViewModel.Parent
        {
            get { return this.Parent; }
            set
            {
                // The cast throws InvalidCastException for a non-null parent that is not an
                // IInstanceViewModel.
                this.Parent = (IInstanceViewModel) value;
            }
        }
        #endregion


        #region Drag & Drop

        /// <summary>
        /// Previews the swap: this slot shows the dragged image, and the drag source shows this
        /// slot's former image.
        /// </summary>
        public override void DragEnter(ViewsetItemView view, object data)
        {

            if (!HasSameDragDropParent(view, data as DragEventArgs))
            {
                return;
            }

            var type = view.GetType();
            var e = data as DragEventArgs;
            
            if (e == null || (!e.Data.GetDataPresent(type)))
                return;

            var viewModel = Parent as InstanceViewModel;

            if (viewModel == null)
                return;

            // Becomes a drop target only when Move is among the allowed effects and AllowDrop is
            // set, which requires Swapping mode.
            IsDropTarget = ((e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move) && AllowDrop;
            this._dragDropBackupImage = Image;
            this.Image = viewModel.DraggingImage;

            // When the pointer re-enters the source itself, its image is already null from
            // MouseMove, so the backup is null and no cross-assignment is made.
            if (this != viewModel.ViewsetItemDragSource)
                viewModel.ViewsetItemDragSource.Image = this._dragDropBackupImage;
        }

        /// <summary>
        /// Undoes the DragEnter preview: the source goes blank again, this slot gets its own image
        /// back, and it stops being a drop target.
        /// </summary>
        public override void DragLeave(ViewsetItemView view, object data)
        {
            if (!HasSameDragDropParent(view, data as DragEventArgs))
            {
                return;
            }

            var viewModel = Parent as InstanceViewModel;

            if (viewModel == null)
                return;

            if (this != viewModel.ViewsetItemDragSource)
                viewModel.ViewsetItemDragSource.Image = null;

            Image = this._dragDropBackupImage;
            this._dragDropBackupImage = null;
            IsDropTarget = false;
        }

        public override void DragOver(ViewsetItemView view, object data)
        {
            var e = data as DragEventArgs;
            if (e == null)
                return;
            
            var type = view.GetType();
            // Offers Move only for payloads from the same parent when Move is allowed. Anything
            // else gets None, so the drop is refused.
            e.Effects = ((e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move && e.Data.GetDataPresent(type) && Parent != null && Parent == ((ViewsetItemView) e.Data.GetData(type)).ViewModel?.Parent) ? DragDropEffects.Move : DragDropEffects.None;
        }

        public override void Drop(ViewsetItemView view, object data)
        {
            // Drop does not touch Image, so the images set by DragEnter stay in place as the
            // visible result of the exchange.
            if (!HasSameDragDropParent(view, data as DragEventArgs))
            {
                return;
            }
            var viewModel = Parent as InstanceViewModel;
            if (viewModel == null)
                return;

            if ((!IsDropTarget || !IsDragSource) && viewModel.ViewsetItemDragSource != null && this != viewModel.ViewsetItemDragSource)
            {
                var tmpGuid = ImageGuid;
                // Exchanges the image identities between this slot and the drag source, which
                // commits the previewed swap.
                ImageGuid = viewModel.ViewsetItemDragSource.ImageGuid;
                viewModel.ViewsetItemDragSource.ImageGuid = tmpGuid;
            }
            // Tells MouseMove, still inside DoDragDrop, that the drop succeeded, so the source
            // does not restore its old image.
            viewModel.IsDropValid = true;
            IsDropTarget = false;
            viewModel.SelectedViewsetItem = this;
        }

        public override void GiveFeedback(ViewsetItemView view, object data)
        {
            if (_dragDropFeedbackItem == null)
                return;

            // Native cursor coordinates are read so the feedback window, which is a separate
            // top-level window, can be placed in screen space at fixed offsets from the pointer.
            Mouse.OverrideCursor = Cursors.Hand;
            ClientViewsetExtensions.NativePoint mouseInfo;
            mouseInfo = default(ClientViewsetExtensions.NativePoint);
            ClientViewsetExtensions.GetNativeMousePosition(ref mouseInfo);
            _dragDropFeedbackItem.Left = mouseInfo.X + ViewsetDefinitions.DragAndDropFeedbackObjectXOffset;
            _dragDropFeedbackItem.Top = mouseInfo.Y + ViewsetDefinitions.DragAndDropFeedbackObjectYOffset;
            var e = data as GiveFeedbackEventArgs;
            if (e != null)
                e.Handled = true;
        }

        public override void MouseMove(ViewsetItemView view, object data)
        {
            // We need to check if this item is the Drag&Drop-Trigger and not just "some other item: 
            var viewModel = Parent as InstanceViewModel;
            var e = data as MouseEventArgs;
            // Only the item recorded by PreviewMouseDown may start a drag, and only in Swapping
            // mode with the left button down and an image and non-empty ImageGuid present.
            if (viewModel == null || (view.ViewModel != viewModel.ViewsetItemToStartDragFor) || Submode.Swapping != Submode || (e == null || MouseButtonState.Pressed != e.LeftButton) || Guid.Empty == ImageGuid || Image == null)
                return;

            // Only initiate drag if the mouse moved far enough:
            var vector = Mouse.GetPosition(view) - this._startPosition;
            // The movement vector is multiplied by the view's orientation-dependent scale before
            // comparison. The drag starts once either axis reaches the system minimum drag
            // distance.
            var scale = view.GetScale(SensorOrientation);

            if (MouseButtonState.Pressed != e.LeftButton || (Math.Abs(vector.X * scale.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(vector.Y * scale.Y) < SystemParameters.MinimumVerticalDragDistance))
                return;

            // Initialize member variables:
            viewModel.ViewsetItemDragSource = this;
            // Clearing the candidate stops later mouse moves from starting a second drag.
            viewModel.ViewsetItemToStartDragFor = null;
            IsDragSource = true;
             
            // Prepare drag & drop feedback object:
            this._dragDropFeedbackItem = ClientViewsetExtensions.CreateDragDropFeedbackItem(view, this.SensorOrientation, this.Image);

            this._dragDropFeedbackItem.Show();
            viewModel.IsDropValid = false;
            viewModel.DraggingImage = Image;
            // The source slot shows empty while its image travels with the cursor and through
            // DraggingImage.
            Image = null;
            // DoDragDrop blocks until the drop or cancellation. DragEnter, Drop, QueryContinueDrag
            // and GiveFeedback run during this call.
            DragDrop.DoDragDrop(view, view, DragDropEffects.Move);
            // When no valid drop occurred, whether by Escape or release outside a sibling, the
            // source gets the dragged image back.
            if (!viewModel.IsDropValid)
                Image = viewModel.DraggingImage;

            // We clean the dragging procedure:
            viewModel.DraggingImage = null;
            // All shared drag state is reset, so the next PreviewMouseDown starts from a clean
            // parent.
            viewModel.IsDropValid = false;
            if (this._dragDropFeedbackItem != null)
            {
                this._dragDropFeedbackItem.Close();
                this._dragDropFeedbackItem = null;
            } 
            IsDragSource = false; 
            viewModel.ViewsetItemDragSource = null;
        }

        public override void PreviewMouseDown(ViewsetItemView view, Object data)
        {
            // The start position is recorded on every press, before any checks, so MouseMove
            // always measures from the latest press.
            this._startPosition = Mouse.GetPosition(view);
          
            var e = data as MouseEventArgs;
            if (e == null) return;

            var viewModel = Parent as InstanceViewModel;
            if (viewModel != null && Submode.Swapping == Submode && MouseButtonState.Pressed == e.LeftButton)
                viewModel.ViewsetItemToStartDragFor = this;
        }

        public override void QueryContinueDrag(ViewsetItemView view, object data)
        {
            var e = data as QueryContinueDragEventArgs;
            // Without query arguments, only the cursor override is reset.
            if (e == null)
            {
                Mouse.OverrideCursor = null;
                return;
            }
            // If user hits escape:
            if (e.EscapePressed)
            {
                // We cancel the dragging process:
                e.Action = DragAction.Cancel;
                Mouse.OverrideCursor = null;

                var viewModel = Parent as InstanceViewModel;
                if (viewModel != null)
                    Image = viewModel.DraggingImage;
            }
            // If the left mouse button is no longer held:
            else if (!e.KeyStates.HasFlag(DragDropKeyStates.LeftMouseButton))
            {
                e.Action = DragAction.Drop;
                Mouse.OverrideCursor = null;
            }
            else
            {
                e.Action = DragAction.Continue;
            }
            // Marking the event handled keeps the chosen Action from being overridden by further
            // handling.
            e.Handled = true;
        }

        #endregion

        #region IOdontogramSupporter

        public virtual void DefineContextMenu(ContextMenu contextMenu, bool overwrite)
        {
            // An existing menu is kept unless overwrite is true. A null menu with overwrite clears
            // it.
            if (ContextMenu != null && !overwrite)
                return;
            ContextMenu = contextMenu;
        }

        public virtual void GenerateContextMenu(object source, bool recreate)
        {
        }

        /// <summary>
        /// Does nothing unless restoration is enabled. Otherwise it replaces the regions with a
        /// fresh collection copied from Backup, or with an empty collection when Backup is null.
        /// </summary>
        public virtual void Restore()
        {
            if (!IsRestorationEnabled)
                return;
            AnatomicRegions = Backup != null ? new ObservableCollection<IAnatomicRegion>(Backup) : new ObservableCollection<IAnatomicRegion>();
        }
        #endregion
    }
}
