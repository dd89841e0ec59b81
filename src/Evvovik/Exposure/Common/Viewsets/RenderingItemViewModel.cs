/*
 * Holds the view-model state of one item in a viewset rendering. The persisted properties are the
 * logical name, orientation, frame, order position, image, image guid and anatomic regions, and
 * changing any of them sets IsModified. The display-only state is ZIndex, VisualOffset,
 * VisualFrame and the rendering and drag flags, and changing it never sets IsModified. VisualFrame
 * is always recomputed as Frame moved by VisualOffset, and the owning rendering view model
 * supplies that offset. The drag and mouse methods are empty virtual hooks that ViewsetItemView
 * forwards its input events to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using VelnoLin.Business.Model;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Presentation.Common;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Exposure.Common.Viewsets
{
	public class RenderingItemViewModel : ViewModelBase, IRenderingItemViewModel
	{
		private IRenderingViewModel _parent;
		private string _mediaDescriptorLogicalName;
		private SensorOrientation _sensorOrientation;
		private Rect _frame;
		private int _orderPosition;
		private ObservableCollection<IAnatomicRegion> _anatomicRegions;
		private Guid _imageGuid;
		private ImageSource _image;
		private int _zIndex;
		private Rect _visualFrame;
		private Vector _visualOffset;
		private bool _isModified;
		private bool _isSelectable;
		private bool _isIconRendering;
		private bool _isPreviewRendering;
		private bool _allowDrop;
		private bool _isDragSource;
		private bool _isDropTarget;

		/// <summary>
		/// The fields are assigned directly, so no change notifications fire and a newly built item
		/// starts unmodified. ZIndex starts at the order position and VisualFrame equals the frame
		/// with a zero offset. The regions are copied into a new collection, so later changes to
		/// the passed sequence are not tracked. A null sequence makes the ObservableCollection
		/// constructor throw ArgumentNullException.
		/// </summary>
		public RenderingItemViewModel(string mediaDescriptorLogicalName, SensorOrientation sensorOrientation, Rect frame, int orderPosition, Guid imageGuid, ImageSource image, IEnumerable<IAnatomicRegion> anatomicRegions)
		{
			_mediaDescriptorLogicalName = mediaDescriptorLogicalName;
			_sensorOrientation = sensorOrientation;
			_frame = frame;
			_orderPosition = orderPosition;
			_imageGuid = imageGuid;
			_image = image;

			_zIndex = _orderPosition;
			_visualFrame = _frame;
			_visualOffset = new Vector();
			_anatomicRegions = new ObservableCollection<IAnatomicRegion>(anatomicRegions);
			_anatomicRegions.CollectionChanged += HandleAnatomicRegionsCollectionChanged;
		}

		/// <summary>
		/// Any add, remove, replace, move or reset on the regions collection counts as a
		/// modification, through the overridable update method.
		/// </summary>
		protected virtual void HandleAnatomicRegionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			UpdateOnAnatomicRegionsCollectionChanged();
		}

		/// <summary>
		/// This is an empty hook. The Parent setter subscribes it to the current parent's
		/// PropertyChanged.
		/// </summary>
		protected virtual void HandleParentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		protected virtual void UpdateOnAnatomicRegionsCollectionChanged()
		{
			IsModified = true;
		}

		public IRenderingViewModel Parent
		{
			get { return _parent; }
			set
			{
				// The two callbacks detach the handler from the previous parent and attach it to
				// the new one, so only one parent at a time raises HandleParentPropertyChanged
				// here. Changing the parent does not set IsModified.
				CompareSetRaiseProperty(ref _parent, value,
					() =>
					{
						if ( _parent != null )
							_parent.PropertyChanged -= HandleParentPropertyChanged;
					},
					() =>
					{
						if ( _parent != null )
							_parent.PropertyChanged += HandleParentPropertyChanged;
					},
					() => Parent);
			}
		}

		public string MediaDescriptorLogicalName
		{
			get { return _mediaDescriptorLogicalName; }
			protected set
			{
				CompareSetRaiseProperty(ref _mediaDescriptorLogicalName, value,
					null,
					null,
					() => MediaDescriptorLogicalName,
					() => IsModified = true);
			}
		}

		public SensorOrientation SensorOrientation
		{
			get { return _sensorOrientation; }
			protected set
			{
				// Undefined is ignored, so once an orientation is set it cannot go back to
				// Undefined through this setter. Setting the same value again raises no
				// notification and does not mark the item modified.
				if ( value == SensorOrientation.Undefined || value == _sensorOrientation ) return;
				_sensorOrientation = value;
				RaisePropertyChanged(() => SensorOrientation);
				IsModified = true;
			}
		}

		public Rect Frame
		{
			get { return _frame; }
			protected set
			{
				CompareSetRaiseProperty(ref _frame, value,
					null,
					null,
					() => Frame,
					() =>
					{
						IsModified = true;
						// Moving the frame also moves the visual frame by the current offset. For
						// example, Frame (100, 50, 200 x 300) with VisualOffset (-100, -50) gives
						// VisualFrame (0, 0, 200 x 300).
						VisualFrame = new Rect(Frame.Location + VisualOffset, Frame.Size);
					});
			}
		}

		public int OrderPosition
		{
			get { return _orderPosition; }
			protected set
			{
				CompareSetRaiseProperty(ref _orderPosition, value,
					null,
					null,
					() => OrderPosition,
					() => IsModified = true);
			}
		}

		public ObservableCollection<IAnatomicRegion> AnatomicRegions
		{
			get { return _anatomicRegions; }
			protected set
			{
				// Replacing the collection moves the CollectionChanged subscription from the old
				// instance to the new one. It then runs the same update as a content change, which
				// marks the item modified.
				CompareSetRaiseProperty(ref _anatomicRegions, value,
				() =>
				{
					if ( _anatomicRegions != null )
						_anatomicRegions.CollectionChanged -= HandleAnatomicRegionsCollectionChanged;
				},
				() =>
				{
					if ( _anatomicRegions != null )
						_anatomicRegions.CollectionChanged += HandleAnatomicRegionsCollectionChanged;
				},
				() => AnatomicRegions,
				UpdateOnAnatomicRegionsCollectionChanged);
			}
		}


		public Guid ImageGuid
		{
			get { return _imageGuid; }
			protected set
			{
				CompareSetRaiseProperty(ref _imageGuid, value,
					null,
					null,
					() => ImageGuid,
					() => IsModified = true);
			}
		}

		public ImageSource Image
		{
			get { return _image; }
			protected set
			{
				CompareSetRaiseProperty(ref _image, value,
					null,
					null,
					() => Image,
					() => IsModified = true);
			}
		}

		/// <summary>
		/// The stacking order is display state only and does not mark the item modified.
		/// </summary>
		public int ZIndex
		{
			get { return _zIndex; }
			set { CompareSetRaiseProperty(ref _zIndex, value, () => ZIndex); }
		}
		public Rect VisualFrame
		{
			get { return _visualFrame; }
			protected set
			{
				// do NOT signal IsModified for the VisualFrame
				CompareSetRaiseProperty(ref _visualFrame, value,
					null,
					null,
					() => VisualFrame,
					null);
			}
		}

		public Vector VisualOffset
		{
			get { return _visualOffset; }
			set
			{
				// The parent sets the offset to (-Roi.X, -Roi.Y) or to zero. Each change
				// recomputes VisualFrame from the unchanged Frame.
				CompareSetRaiseProperty(ref _visualOffset, value,
					null,
					null,
					() => VisualOffset,
					() =>
					{
						// do NOT signal IsModified for the VisualFrame
						VisualFrame = new Rect(Frame.Location + VisualOffset, Frame.Size);
					});
			}
		}

		/// <summary>
		/// This setter is public so that the parent can clear the flag in ResetModifiedFlags.
		/// </summary>
		public bool IsModified
		{
			get { return _isModified; }
			set { CompareSetRaiseProperty(ref _isModified, value, () => IsModified); }
		}

		public bool IsSelectable
		{
			get { return _isSelectable; }
			set { CompareSetRaiseProperty(ref _isSelectable, value, () => IsSelectable); }
		}

		public bool IsIconRendering
		{
			get { return _isIconRendering; }
			set { CompareSetRaiseProperty(ref _isIconRendering, value, () => IsIconRendering); }
		}

		public bool IsPreviewRendering
		{
			get { return _isPreviewRendering; }
			set { CompareSetRaiseProperty(ref _isPreviewRendering, value, () => IsPreviewRendering); }
		}

		public bool AllowDrop
		{
			get { return _allowDrop; }
			set { CompareSetRaiseProperty(ref _allowDrop, value, () => AllowDrop); }
		}

		public bool IsDragSource
		{
			get { return _isDragSource; }
			protected set { CompareSetRaiseProperty(ref _isDragSource, value, () => IsDragSource); }
		}

		public bool IsDropTarget
		{
			get { return _isDropTarget; }
			protected set { CompareSetRaiseProperty(ref _isDropTarget, value, () => IsDropTarget); }
		}

		/// <summary>
		/// These input hooks do nothing here. ViewsetItemView calls them only for events whose
		/// sender is that view itself.
		/// </summary>
		public virtual void DragEnter(ViewsetItemView view, object data)
		{
		}

		public virtual void DragLeave(ViewsetItemView view, object data)
		{
		}

		public virtual void DragOver(ViewsetItemView view, object data)
		{
		}

		public virtual void Drop(ViewsetItemView view, object data)
		{
		}

		public virtual void GiveFeedback(ViewsetItemView view, object data)
		{
		}

		public virtual void MouseMove(ViewsetItemView view, object data)
		{
		}

		public virtual void PreviewMouseDown(ViewsetItemView view, object data)
		{
		}

		public virtual void QueryContinueDrag(ViewsetItemView view, object data)
		{
		}
	}
}
