/*
 * Shows a popup of density values that follows the mouse over a media frame view. Mouse events
 * from the frame, plus changes to the view model's ROI position, zoom, panning and interaction,
 * all lead to Refresh. Refresh moves the popup near the cursor and opens it only when the pointer
 * is over the frame, no mouse button is held, and the density control reports a valid value.
 * OnApplyTemplate creates the density control and subscribes every handler, and Dispose removes
 * them once.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using VelnoLin.Presentation.Scenes3D.Contracts.IViewportScenes;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
	/// <summary>
	/// If either template part is missing, a new unattached instance is used, so the rest of the
	/// code never needs a null check.
	/// </summary>
	[TemplatePart(Name = "PART_Content", Type = typeof(ContentControl))]
	[TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
	public class DensityInteractionView : Control, IDisposable
	{
		#region Fields

		private readonly IInputElement                _inputReference;
		private readonly IMediaFrameViewBase          _mediaFrameView;
		private          NotifyPropertyChangedListener _notifyPropertyChangedListener;
		private          Popup                        _popup;
		private          DensityInteractionControl    _densityControl;
		private          bool                         _isDisposed;

		#endregion
		
		#region Constructors

		static DensityInteractionView()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DensityInteractionView), new FrameworkPropertyMetadata(typeof(DensityInteractionView)));
		}
		
		/// <summary>
		/// The argument must also implement IInputElement, or the cast throws InvalidCastException.
		/// The same object is kept both as the input source and as the view that owns the view
		/// model.
		/// </summary>
		public DensityInteractionView(IMediaFrameViewBase inputReference)
		{
			_inputReference = (IInputElement)inputReference;
			_mediaFrameView = inputReference;
		}
		
		#endregion
		
		#region Methods

		/// <summary>
		/// Handlers are subscribed only after _popup and _densityControl are assigned, so Refresh
		/// never sees them null.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			
			_popup = (Template.FindName("PART_Popup", this) as Popup) ?? new Popup();
			ContentControl presenter = (Template.FindName("PART_Content", this) as ContentControl) ?? new ContentControl();
			_densityControl          = new DensityInteractionControl(_mediaFrameView);
			presenter.Content        = _densityControl;
			
			_inputReference.MouseEnter += OnInputReferenceOnMouseEnter;
			_inputReference.MouseLeave += OnInputReferenceOnMouseLeave;
			_inputReference.MouseMove  += OnInputReferenceOnMouseMove;

			// A Control reports down and up for every button. Other input elements get only left
			// and right button-up, so presses and the middle button do not trigger a refresh
			// there.
			if (_inputReference is Control control)
			{
				control   .MouseDown                 += OnControlOnMouseDown;
				control   .MouseUp                   += OnControlOnMouseUp;
			}
			else
			{
				_inputReference.MouseLeftButtonUp 	 += OnInputReferenceOnMouseLeftButtonUp;
				_inputReference.MouseRightButtonUp 	 += OnInputReferenceOnMouseRightButtonUp;
			}

			_notifyPropertyChangedListener = new NotifyPropertyChangedListener();
			_notifyPropertyChangedListener.Attach(this._mediaFrameView.ViewModel.Model.FocusPoint, x => x.RoiPosition, Refresh);
			_notifyPropertyChangedListener.Attach(this._mediaFrameView.ViewModel, x => x.Zoom, Refresh);
			_notifyPropertyChangedListener.Attach(this._mediaFrameView.ViewModel, x => x.Panning, Refresh);
			_notifyPropertyChangedListener.Attach(this._mediaFrameView.ViewModel, x => x.Interaction, Refresh);
		}

		public void Dispose()
		{
			// The flag makes repeat calls do nothing, so handlers are not removed twice.
			if (_isDisposed) return;
			_isDisposed = true;
			
			_densityControl?.Dispose();
			_notifyPropertyChangedListener?.DetachAll();

			_inputReference.MouseEnter -= OnInputReferenceOnMouseEnter;
			_inputReference.MouseLeave -= OnInputReferenceOnMouseLeave;
			_inputReference.MouseMove  -= OnInputReferenceOnMouseMove;
			
			// The same type test as in OnApplyTemplate picks the same branch, so exactly the
			// events that were added get removed.
			if (_inputReference is Control control) 
			{
				control   .MouseDown       -= OnControlOnMouseDown;
				control   .MouseUp         -= OnControlOnMouseUp;
			}
			else 
			{
				_inputReference.MouseLeftButtonUp    -= OnInputReferenceOnMouseLeftButtonUp;
				_inputReference.MouseRightButtonUp   -= OnInputReferenceOnMouseRightButtonUp;
			}
		}

		private void OnInputReferenceOnMouseRightButtonUp(object s, MouseButtonEventArgs e)
		{
			Refresh();
		}

		private void OnInputReferenceOnMouseLeftButtonUp(object s, MouseButtonEventArgs e)
		{
			Refresh();
		}

		private void OnControlOnMouseUp(object s, MouseButtonEventArgs e)
		{
			Refresh();
		}

		private void OnControlOnMouseDown(object s, MouseButtonEventArgs e)
		{
			Refresh();
		}

		private void OnInputReferenceOnMouseMove(object s, MouseEventArgs e)
		{
			Refresh();
		}
		
		private void OnInputReferenceOnMouseLeave(object s, MouseEventArgs e)
		{
			Hide();
		}

		private void OnInputReferenceOnMouseEnter(object s, MouseEventArgs e)
		{
			Show();
		}
		
		private void Refresh()
		{
			// When the pointer has moved off the frame onto the popup itself, the popup stays open
			// instead of closing.
			if (!_inputReference.IsMouseOver)
			{
				if (!_popup.IsMouseOver)
				{
					Hide();
				}
				return;
			}
			
			// Any held button, as during a drag, hides the popup and skips recomputing values.
			if (Mouse.LeftButton  == MouseButtonState.Pressed ||
			    Mouse.MiddleButton == MouseButtonState.Pressed ||
			    Mouse.RightButton == MouseButtonState.Pressed)
			{
				Hide();
				return;
			}
			
			// The popup is offset 40 right and 10 down from the cursor, so a cursor at (100, 50)
			// gives offsets (140, 60).
			Point mousePosision = Mouse.GetPosition(this);
			_densityControl.RefreshValues(mousePosision, out bool isDensityValid);
			_popup.HorizontalOffset = mousePosision.X + 40;
			_popup.VerticalOffset   = mousePosision.Y + 10;
			
			if (isDensityValid)
			{
				Show();
			}
			else
			{
				Hide();
			}
		}

		private void Show()
		{
			_popup.IsOpen = true;
		}
		
		private void Hide()
		{
			_popup.IsOpen = false;
		}
		
		#endregion
	}
}
