/*
 * Code-behind for the view of a single viewset item, whose DataContext is its item view model.
 * Whenever the DataContext becomes an IInstanceItemViewModel, the view has it regenerate its
 * context menu on the UI thread. The routed input handlers forward each event to the matching
 * view-model hook, but only when the sender is this view itself.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Exposure.Common.Viewsets
{
	public partial class ViewsetItemView
	{
		public IRenderingItemViewModel ViewModel
		{
			get => DataContext as IRenderingItemViewModel;
			set => DataContext = value;
		}

		public ViewsetItemView()
		{
			InitializeComponent();

			DataContextChanged += HandleDataContextChanged;
		}

		/// <summary>
		/// How far one unit of this view reaches in its window, across and down (with the transforms of the views
		/// that hold it, a turn of the sensor's image included); one each while the view stands in no window.
		/// </summary>
		public Vector GetScale(SensorOrientation sensorOrientation)
		{
			// Window.GetWindow returns null for a view that is not in a window, which leads to the
			// unit fallback.
			var window = Window.GetWindow(this);
			// Transforming a unit square gives its axis-aligned bounding box in window
			// coordinates. For example, a layout scale of 2 gives (2, 2), and a 45-degree turn
			// gives about 1.414 for each axis.
			var unit = window == null ? new Rect(0, 0, 1, 1) : TransformToAncestor(window).TransformBounds(new Rect(0, 0, 1, 1));
			return new Vector(unit.Width, unit.Height);
		}

		void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Other view models have no context menu to generate, so nothing happens for them.
			var instanceItemViewModel = ViewModel as IInstanceItemViewModel;
			if (instanceItemViewModel==null)
				return;

			// On the UI thread the menu is generated directly. From any other thread, Invoke
			// blocks until the dispatcher has run the call with the arguments null and false.
			if ( Dispatcher.CheckAccess() )
				instanceItemViewModel.GenerateContextMenu(null, false);
			else
				Dispatcher.Invoke(new System.Action<object, bool>(instanceItemViewModel.GenerateContextMenu), DispatcherPriority.Normal, null, false);
		}

		void Call(System.Action<ViewsetItemView, object> method, object caller, object data)
		{
			// The hook runs only when the handler's sender is this view, and calls from any other
			// sender are dropped.
			if (ReferenceEquals(this, caller))
				method(this, data);
		}

		private void HandleDragEnter(object sender, DragEventArgs e)
		{
			Call(ViewModel.DragEnter, sender, e);
		}

		private void HandleDragLeave(object sender, DragEventArgs e)
		{
			Call(ViewModel.DragLeave, sender, e);
		}

		private void HandleDragOver(object sender, DragEventArgs e)
		{
			Call(ViewModel.DragOver, sender, e);
		}

		private void HandleDrop(object sender, DragEventArgs e)
		{
			Call(ViewModel.Drop, sender, e);
		}

		private void HandleGiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			Call(ViewModel.GiveFeedback, sender, e);
		}

		private void HandleMouseMove(object sender, MouseEventArgs e)
		{
			Call(ViewModel.MouseMove, sender, e);
		}

		private void HandlePreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			Call(ViewModel.PreviewMouseDown, sender, e);
		}

		private void HandleQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			Call(ViewModel.QueryContinueDrag, sender, e);
		}
	}
}
