/*
 * A WPF window that hosts a floating view, lets the user drag it by a caption element, and hands
 * it back to docking when it is released where the dock host accepts it. OnApplyTemplate resolves
 * the template parts and substitutes detached elements for any that are missing.
 * UpdateWindowBounds measures the frame space around the content placeholder. OnRenderSizeChanged
 * subtracts that space to report the content size to the view. Drag state is shared by the
 * mouse-down, mouse-move and mouse-up handlers. Docking, the close button and Alt+F4 each mark a
 * dockable view Docked, then run the close command or close the window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Layout;

namespace VelnoLin.Shell.Docking {
[TemplatePart(Name = "PART_WindowResizeGrip", Type = typeof(ResizeGrip))]
[TemplatePart(Name = "PART_CloseButton", Type = typeof(ButtonBase))]
[TemplatePart(Name = "PART_Content", Type = typeof(UIElement))]
[TemplatePart(Name = "PART_DragCaption", Type = typeof(UIElement))]
public class FloatingWindow : Window
{
	public static readonly DependencyProperty HeaderTemplateProperty;

	/// <summary>
	/// Width reserved for a vertical scroll bar. It starts at 20 in the constructor and is replaced
	/// in OnApplyTemplate when the resource exists.
	/// </summary>
	private double ScrollBarWidth;

	/// <summary>
	/// Recomputed on every drag move. It makes the window half transparent and decides on button
	/// release whether the window docks.
	/// </summary>
	private bool _canDock;

	/// <summary>
	/// Last screen position of the mouse during a drag; each move shifts the window by the distance
	/// from this point.
	/// </summary>
	private Point _dragPoint;

	/// <summary>
	/// Window render size minus content size, computed in UpdateWindowBounds and clamped to zero or
	/// more.
	/// </summary>
	private double _frameExtraHeight;

	private double _frameExtraWidth;

	/// <summary>
	/// Guards the one-time placement work done on the first non-empty render size change.
	/// </summary>
	private bool _initialized;

	private bool _isDragging;

	/// <summary>
	/// Set by an Alt key-down and cleared by its key-up, so a later F4 key-down can be recognised
	/// as Alt+F4.
	/// </summary>
	private bool altPressed;

	public DataTemplate HeaderTemplate
	{
		get
		{
			return (DataTemplate)GetValue(HeaderTemplateProperty);
		}
		set
		{
			SetValue(HeaderTemplateProperty, value);
		}
	}

	private bool CanResize { get; set; }

	private ButtonBase CloseButton { get; set; }

	private ICommand CloseCommand { get; set; }

	private UIElement ContentPlaceHolder { get; set; }

	private DockHost DockHost { get; set; }

	private UIElement DragCaption { get; set; }

	private IFloatAbleViewCharacteristics View { get; set; }

	private ResizeGrip WindowResizeGrip { get; set; }

	public FloatingWindow(DockHost dockHost, Point position, Size size, bool canResize, ICommand closeCommand, IFloatAbleViewCharacteristics view)
	{
		ScrollBarWidth = 20.0;
		WindowTools.DisableAeroSnap(this);
		CanResize = canResize;
		CloseCommand = closeCommand;
		View = view;
		this.DockHost = dockHost;
		// A double.MaxValue coordinate means no stored position, so the window keeps its default
		// placement.
		if (position.X != double.MaxValue && position.Y != double.MaxValue)
		{
			Left = position.X;
			Top = position.Y;
		}
		// A NaN or zero dimension falls back to sizing to content; for example, a size of (300, 0)
		// sets SizeToContent instead of Width and Height.
		if (!double.IsNaN(size.Width) && !size.Width.Equals(0.0) && !double.IsNaN(size.Height) && !size.Height.Equals(0.0))
		{
			Width = size.Width;
			Height = size.Height;
		}
		else
		{
			SizeToContent = SizeToContent.WidthAndHeight;
		}
	}

	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();
		// If the resource is absent or is not a double, the constructor's 20 stays in effect.
		double? scrollBarSize = TryFindResource("UIControls_ScrollBarHeightAndWidth") as double?;
		if (scrollBarSize.HasValue)
		{
			ScrollBarWidth = scrollBarSize.Value;
		}
		// Missing parts are replaced by new detached elements, so later comparisons and RenderSize
		// reads do not meet null.
		ButtonBase closeButton = GetTemplateChild("PART_CloseButton") as ButtonBase;
		CloseButton = closeButton ?? new Button();
		UIElement dragCaption = GetTemplateChild("PART_DragCaption") as UIElement;
		DragCaption = dragCaption ?? new UIElement();
		ResizeGrip resizeGrip = GetTemplateChild("PART_WindowResizeGrip") as ResizeGrip;
		WindowResizeGrip = resizeGrip ?? new ResizeGrip();
		UIElement content = GetTemplateChild("PART_Content") as UIElement;
		ContentPlaceHolder = content ?? new UIElement();
		if (!CanResize)
		{
			ResizeMode = ResizeMode.NoResize;
		}
		else
		{
			ResizeMode = ResizeMode.CanResizeWithGrip;
		}
	}

	/// <summary>
	/// Begins a drag from outside the caption, but only while the left button is held. Resizing is
	/// switched off until mouse-up restores it.
	/// </summary>
	public void StartDrag()
	{
		if (Mouse.LeftButton != MouseButtonState.Pressed)
		{
			return;
		}
		ResizeMode = ResizeMode.NoResize;
		_dragPoint = PointToScreen(Mouse.GetPosition(this));
		CaptureMouse();
		_isDragging = true;
	}

	protected override void OnActivated(EventArgs e)
	{
		base.OnActivated(e);
		// Refreshes the frame measurements, then replays a size change so the view receives the
		// current content size.
		UpdateWindowBounds();
		Size renderSize = RenderSize;
		if (!renderSize.IsEmpty)
		{
			OnRenderSizeChanged(new SizeChangedInfo(this, RenderSize, true, true));
		}
		if (this.DockHost != null)
		{
			this.DockHost.IndicateIsWindowOwner = true;
		}
		Keyboard.Focus(Content as IInputElement);
	}

	protected override void OnClosing(CancelEventArgs args)
	{
		// Saves position and size to the view before the content and data context are detached.
		base.OnClosing(args);
		if (View != null)
		{
			View.FloatingWindowLeft = Left;
			View.FloatingWindowTop = Top;
			View.FloatingWidth = ActualWidth;
			View.FloatingHeight = ActualHeight;
		}
		DockModel model = DataContext as DockModel;
		if (model != null)
		{
			model.RefreshState();
		}
		this.Content = null;
		this.DataContext = null;
		if (this.DockHost != null)
		{
			this.DockHost.IndicateIsWindowOwner = false;
			this.DockHost = null;
		}
	}

	protected override void OnContentChanged(object oldContent, object newContent)
	{
		base.OnContentChanged(oldContent, newContent);
		UpdateWindowBounds();
	}

	protected override void OnDeactivated(EventArgs e)
	{
		if (this.DockHost != null)
		{
			this.DockHost.IndicateIsWindowOwner = false;
		}
		base.OnDeactivated(e);
	}

	protected override void OnKeyDown(KeyEventArgs e)
	{
		// Alt+F4 closes through the close command when it can execute. With no command, the window
		// closes directly. A command that refuses falls through to normal key handling.
		if (altPressed && e.SystemKey == Key.F4)
		{
			IDockAbleViewCharacteristics dockAbleView = View as IDockAbleViewCharacteristics;
			if (dockAbleView != null)
			{
				dockAbleView.CurrentState = DockAbleViewState.Docked;
			}
			ICommand closeCommand = CloseCommand;
			if (closeCommand == null)
			{
				e.Handled = true;
				Close();
				return;
			}
			if (closeCommand.CanExecute(DataContext))
			{
				e.Handled = true;
				closeCommand.Execute(this.DataContext);
				return;
			}
		}
		if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
		{
			altPressed = true;
		}
		base.OnKeyDown(e);
	}

	protected override void OnKeyUp(KeyEventArgs e)
	{
		if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
		{
			altPressed = false;
		}
		base.OnKeyUp(e);
	}

	protected override void OnLocationChanged(EventArgs e)
	{
		base.OnLocationChanged(e);
		if (View != null)
		{
			View.FloatingWindowLeft = Left;
			View.FloatingWindowTop = Top;
		}
		// Half opacity signals that releasing the mouse here would dock the window.
		Opacity = _canDock ? 0.5 : 1.0;
	}

	protected override void OnMouseLeftButtonDown(MouseButtonEventArgs args)
	{
		base.OnMouseLeftButtonDown(args);
		// Only a press whose original source is the caption element itself starts a drag; presses
		// on its children do not.
		if (args.OriginalSource != (object)DragCaption)
		{
			return;
		}
		args.Handled = true;
		_dragPoint = PointToScreen(args.GetPosition(this));
		CaptureMouse();
		_isDragging = true;
	}

	protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
	{
		_isDragging = false;
		ReleaseMouseCapture();
		base.OnMouseLeftButtonUp(e);
		if (CanResize)
		{
			ResizeMode = ResizeMode.CanResizeWithGrip;
		}
		this.Opacity = 1.0;
		DockModel dockModel = DataContext as DockModel;
		// Docking needs both a dock-ready position and a DockModel data context. The model is
		// marked Docked and passed to the close command.
		if (!_canDock || dockModel == null)
		{
			return;
		}
		dockModel.View.CurrentState = DockAbleViewState.Docked;
		if (CloseCommand != null && CloseCommand.CanExecute(dockModel))
		{
			CloseCommand.Execute(dockModel);
		}
	}

	protected override void OnMouseMove(MouseEventArgs args)
	{
		base.OnMouseMove(args);
		if (!_isDragging)
		{
			return;
		}
		// The dock host is consulted only when the view is dockable.
		_canDock = View is IDockAbleViewCharacteristics && this.DockHost.CanDockWindow(DataContext as DockModel);
		args.Handled = true;
		Point screenPoint = PointToScreen(args.GetPosition(this));
		// For example, with _dragPoint at (100, 50) and the mouse now at (110, 45), Left grows by
		// 10 and Top shrinks by 5 before it is coerced.
		Left = Left + screenPoint.X - _dragPoint.X;
		Top = WindowTools.CoerceWindowTop(this, Top + screenPoint.Y - _dragPoint.Y);
		_dragPoint = screenPoint;
	}

	protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
	{
		base.OnRenderSizeChanged(sizeInfo);
		Size newSize = sizeInfo.NewSize;
		// An all-zero size comes before layout and carries no usable content size.
		if (newSize.Width.Equals(0.0) && newSize.Height.Equals(0.0))
		{
			return;
		}
		if (View == null)
		{
			return;
		}
		// Manual sizing keeps the window from resizing itself to content after the view has been
		// given a size.
		SizeToContent = SizeToContent.Manual;
		// For example, a 400x300 window with frame extras of 16x40 reports a content size of
		// 384x260.
		double width = sizeInfo.NewSize.Width - _frameExtraWidth;
		double height = sizeInfo.NewSize.Height - _frameExtraHeight;
		ScrollViewer scrollViewer = ContentPlaceHolder as ScrollViewer;
		bool verticalScrollVisible = false;
		if (scrollViewer != null)
		{
			ScrollBarVisibility visibility = scrollViewer.VerticalScrollBarVisibility;
			if (visibility == ScrollBarVisibility.Visible)
			{
				verticalScrollVisible = true;
			}
			else if (visibility == ScrollBarVisibility.Auto)
			{
				verticalScrollVisible = scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible;
			}
			else
			{
				verticalScrollVisible = false;
			}
		}
		// When a vertical scroll bar shows, height is left to the view as NaN and the width loses
		// the scroll bar's width.
		if (scrollViewer != null && verticalScrollVisible)
		{
			SetWindowSizeWithVerticalScroll(width);
		}
		else
		{
			View.SetWindowSize(width, height, ActualWidth, ActualHeight);
		}
		if (_initialized)
		{
			return;
		}
		// On the first real size the window is moved on screen, its position is stored, and the
		// model state is refreshed.
		DockModel dockModel = DataContext as DockModel;
		_initialized = true;
		WindowTools.MoveWindowIntoView(this);
		View.FloatingWindowLeft = Left;
		View.FloatingWindowTop = Top;
		if (dockModel != null)
		{
			dockModel.RefreshState();
		}
	}

	/// <summary>
	/// Reacts only to clicks whose original source is this window's close button. Handled is set
	/// only when the window closes or the command runs.
	/// </summary>
	private static void HandleClickEvent(object sender, object args)
	{
		FloatingWindow window = sender as FloatingWindow;
		if (window == null)
		{
			return;
		}
		ButtonBase button = ((RoutedEventArgs)args).OriginalSource as ButtonBase;
		if (button == null)
		{
			return;
		}
		if (button != window.CloseButton)
		{
			return;
		}
		IDockAbleViewCharacteristics dockAbleView = window.View as IDockAbleViewCharacteristics;
		if (dockAbleView != null)
		{
			dockAbleView.CurrentState = DockAbleViewState.Docked;
		}
		ICommand command = window.CloseCommand;
		if (command == null)
		{
			((RoutedEventArgs)args).Handled = true;
			window.Close();
			return;
		}
		if (command.CanExecute(window.DataContext))
		{
			((RoutedEventArgs)args).Handled = true;
			command.Execute(window.DataContext);
		}
	}

	private void SetWindowSizeWithVerticalScroll(double width)
	{
		// Width below the scroll bar width is raised to it, so the result is never negative. Width
		// 12 with a 20-wide bar gives 0; 384 gives 364.
		if (width - ScrollBarWidth < 0.0)
		{
			width = ScrollBarWidth;
		}
		width -= ScrollBarWidth;
		View.SetWindowSize(width, double.NaN, ActualWidth, ActualHeight);
	}

	private void UpdateWindowBounds()
	{
		// Before layout, the render sizes are zero and the frame extras cannot be measured.
		if (RenderSize.Width == 0.0)
		{
			return;
		}
		if (RenderSize.Height == 0.0)
		{
			return;
		}
		if (View == null)
		{
			return;
		}
		double contentWidth = ContentPlaceHolder.RenderSize.Width;
		double contentHeight = ContentPlaceHolder.RenderSize.Height;
		_frameExtraWidth = RenderSize.Width - contentWidth;
		_frameExtraHeight = RenderSize.Height - contentHeight;
		Control control = ContentPlaceHolder as Control;
		if (control != null)
		{
			// The padding and margin of a Control placeholder count as frame, for width only.
			_frameExtraWidth = _frameExtraWidth + control.Padding.Left + control.Padding.Right + control.Margin.Left + control.Margin.Right;
		}
		// Negative, NaN or infinite differences would corrupt the size limits, so they become
		// zero.
		if (double.IsNaN(_frameExtraWidth) || double.IsPositiveInfinity(_frameExtraWidth) || _frameExtraWidth < 0.0)
		{
			_frameExtraWidth = 0.0;
		}
		if (double.IsNaN(_frameExtraHeight) || double.IsPositiveInfinity(_frameExtraHeight) || _frameExtraHeight < 0.0)
		{
			_frameExtraHeight = 0.0;
		}
		ScrollViewer scrollViewer = ContentPlaceHolder as ScrollViewer;
		bool verticalScrollVisible = false;
		if (scrollViewer != null)
		{
			ScrollBarVisibility visibility = scrollViewer.VerticalScrollBarVisibility;
			if (visibility == ScrollBarVisibility.Visible)
			{
				verticalScrollVisible = true;
			}
			else if (visibility == ScrollBarVisibility.Auto)
			{
				verticalScrollVisible = scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible;
			}
			else
			{
				verticalScrollVisible = false;
			}
		}
		double scrollExtra = verticalScrollVisible ? ScrollBarWidth : 0.0;
		// Window limits are the view's limits plus the frame, plus the scroll bar for widths when
		// it shows. Sums above int.MaxValue are capped, so an infinite FloatingMaxWidth becomes
		// 2147483647.
		this.MaxWidth = (View.FloatingMaxWidth + _frameExtraWidth > 2147483647.0) ? 2147483647.0 : (View.FloatingMaxWidth + _frameExtraWidth + scrollExtra);
		this.MinWidth = (View.FloatingMinWidth + _frameExtraWidth > 2147483647.0) ? 2147483647.0 : (View.FloatingMinWidth + _frameExtraWidth + scrollExtra);
		this.MinHeight = (View.FloatingMinHeight + _frameExtraHeight > 2147483647.0) ? 2147483647.0 : (View.FloatingMinHeight + _frameExtraHeight);
		this.MaxHeight = (View.FloatingMaxHeight + _frameExtraHeight > 2147483647.0) ? 2147483647.0 : (View.FloatingMaxHeight + _frameExtraHeight);
	}
}
}
