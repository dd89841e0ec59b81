/*
 * Owns the item view models of one viewset rendering and keeps their placement consistent. The
 * region of interest, Roi, is computed by ViewsetDefinitions.FitToRoi from the item frames. When
 * fitting is enabled, every item gets the offset (-Roi.X, -Roi.Y) so that the region starts at the
 * origin, and VisualSize becomes the region's size. Otherwise the offset is zero and VisualSize is
 * TotalSize. Any change to Items marks the rendering modified and reruns the fit, and
 * IsViewsetModified also takes the items' own flags into account.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using VelnoLin.Presentation.Common;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Exposure.Common.Viewsets
{
	public class RenderingViewModel : ViewModelBase, IRenderingViewModel
	{
		protected ObservableCollection<IRenderingItemViewModel> Items { get; }= new ObservableCollection<IRenderingItemViewModel>();
		protected Rect Roi { get; set; }

		private string _associatedMediaDescriptorName;
		private bool _isFitToRoiEnabled;
		private Size _totalSize;
		private Size _adjustedSize;
		private bool _isModified;
		private bool _isIconRendering;
		private bool _isPreviewRendering;

		public RenderingViewModel(
			string associatedMediaDescriptorName,
			Size totalSize,
			IReadOnlyCollection<IRenderingItemViewModel> viewsetItems)
		{
			_associatedMediaDescriptorName = associatedMediaDescriptorName;
			_totalSize = totalSize;

			// With a null list there are no items, and Roi and AdjustedSize keep their zero
			// defaults.
			if ( viewsetItems != null )
			{
				// The items are added before CollectionChanged is subscribed, so the initial items
				// neither mark the rendering modified nor trigger a second fit.
				Items.AddRange(viewsetItems);

				Roi = ViewsetDefinitions.FitToRoi(Items.Select(item => item.Frame));

				// Fitting is still off at this point, so every item's offset starts at zero.
				var visualOffset = _isFitToRoiEnabled ? new Vector(-Roi.X, -Roi.Y) : new Vector();
				foreach ( var viewsetItem in viewsetItems )
				{
					viewsetItem.Parent = this;
					viewsetItem.VisualOffset = visualOffset;
				}

				_adjustedSize = Roi.Size;
			}
				
			Items.CollectionChanged += HandleNotifyCollectionChanged;
		}

		/// <summary>
		/// The new instance takes over the same item instances, and its constructor sets each
		/// item's Parent to the new instance.
		/// </summary>
		public RenderingViewModel(IRenderingViewModel renderingViewModel)
			: this (renderingViewModel.AssociatedMediaDescriptorName, renderingViewModel.TotalSize, (IReadOnlyCollection<IRenderingItemViewModel>)renderingViewModel.ViewsetItems)
		{
		}

		/// <summary>
		/// The fit is recomputed for every change, and Parent is reassigned for all items, so added
		/// items are adopted without special handling.
		/// </summary>
		private void HandleNotifyCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			IsModified = true;

			Roi = ViewsetDefinitions.FitToRoi(Items.Select(item => item.Frame));

			var visualOffset = _isFitToRoiEnabled ? new Vector(-Roi.X, -Roi.Y) : new Vector();
			foreach ( var viewsetItem in Items )
			{
				viewsetItem.Parent = this;
				viewsetItem.VisualOffset = visualOffset;
			}

			AdjustedSize = Roi.Size;
		}

		public string AssociatedMediaDescriptorName
		{
			get { return _associatedMediaDescriptorName; }
			protected set
			{
				CompareSetRaiseProperty(ref _associatedMediaDescriptorName, value,
					null,
					null,
					() => AssociatedMediaDescriptorName,
					() => IsModified = true);
			}
		}

		public bool IsFitToRoiEnabled
		{
			get { return _isFitToRoiEnabled; }
			set
			{
				CompareSetRaiseProperty(ref _isFitToRoiEnabled, value,
					null,
					null,
					() => IsFitToRoiEnabled,
					() =>
					{
						// Toggling the setting reapplies the offsets from the current Roi.
						// VisualSize is raised only when TotalSize and AdjustedSize differ,
						// because otherwise its value does not change.
						var visualOffset = _isFitToRoiEnabled ? new Vector(-Roi.X, -Roi.Y) : new Vector();
						foreach ( var viewsetItem in Items )
							viewsetItem.VisualOffset = visualOffset;

						if ( TotalSize != AdjustedSize )
							RaisePropertyChanged(()=>VisualSize);
					});
			}
		}

		public Size TotalSize
		{
			get { return _totalSize; }
			protected set
			{
				CompareSetRaiseProperty(ref _totalSize, value,
					null,
					null,
					() => TotalSize,
					() =>
					{
						IsModified = true;

						// VisualSize depends on TotalSize only while fitting is off.
						if ( !IsFitToRoiEnabled )
							RaisePropertyChanged(() => VisualSize);
					});
			}
		}

		public Size AdjustedSize
		{
			get { return _adjustedSize; }
			protected set
			{
				CompareSetRaiseProperty(ref _adjustedSize, value,
					null,
					null,
					() => AdjustedSize,
					() =>
					{
						// VisualSize depends on AdjustedSize only while fitting is on.
						if ( IsFitToRoiEnabled )
							RaisePropertyChanged(() => VisualSize);
					});
			}
		}

		public Size VisualSize => IsFitToRoiEnabled ? AdjustedSize : TotalSize;

		public IReadOnlyList<IRenderingItemViewModel> ViewsetItems => Items;

		public bool IsModified
		{
			get { return _isModified; }
			set
			{
				CompareSetRaiseProperty(ref _isModified, value, () => IsModified);
			}
		}

		public bool IsViewsetModified => _isModified || ViewsetItems.Any(item => item.IsModified);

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

		/// <summary>
		/// The items are cleared first, then the rendering's own flag, so IsViewsetModified reads
		/// false afterwards.
		/// </summary>
		public void ResetModifiedFlags()
		{
			foreach ( var viewsetItem in Items )
				viewsetItem.IsModified = false;
			IsModified = false;
		}

		/// <summary>
		/// Renumbers the stacking order as 1..n while keeping the relative order. For example,
		/// ZIndex values 5, 2 and 9 become 2, 1 and 3. OrderBy is stable, so equal values keep
		/// their list order.
		/// </summary>
		public virtual void RearrangeZIndices()
		{
			var zIndex = 0;
			foreach ( var viewsetItem in ViewsetItems.OrderBy(item=>item.ZIndex) )
				viewsetItem.ZIndex = ++zIndex;
		}

		public virtual void StartMove(ListBoxItem listBoxItem, IRenderingItemViewModel viewsetItem, object data)
		{
		}

		public virtual void Move(ListBoxItem listBoxItem, IRenderingItemViewModel viewsetItem, object data)
		{
		}

		public virtual void StopMove(ListBoxItem listBoxItem, IRenderingItemViewModel viewsetItem, object data)
		{
		}
	}
}
