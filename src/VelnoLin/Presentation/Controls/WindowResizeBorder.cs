/*
 * Lets the user resize the Window that contains this control by dragging near its edges.
 * OnApplyTemplate finds that window. While the mouse hovers, SetCursorAndResizeModeByPosition sets
 * the application-wide Mouse.OverrideCursor and the two move flags from how close the pointer is
 * to an edge. A left press inside the BorderThickness band captures the mouse and records the
 * screen point and the window rectangle. Each captured move then passes the screen point to
 * SetDimensionsByPosition, which reads the drag direction back from the override cursor's name.
 * Releasing the button releases capture and ends the drag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Presentation.Common;

namespace VelnoLin.Presentation.Controls
{
    /// <summary>
    /// Extends a WindowBorder by a Area that lets the Window resize.
    /// </summary>
    public class WindowResizeBorder : Control
    {
        /// <summary>
        /// Width of the hover band that picks a cursor. A press must still fall inside
        /// BorderThickness, so the two bands can differ.
        /// </summary>
        private const double CORNER_RESIZE_SPACING = 10.0;
        private Point _mouseClickOrigin;
        private Rect _windowDimensions;
        private Window _resizeTarget;
        /// <summary>
        /// These flags are set only while hovering, so they stay fixed once the mouse is captured.
        /// They mark drags whose edge also moves the window's Top or Left.
        /// </summary>
        private bool _mustMoveWindowTop;
        private bool _mustMoveWindowLeft;


        static WindowResizeBorder()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (WindowResizeBorder), new FrameworkPropertyMetadata(typeof (WindowResizeBorder)));
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Stays null when no Window ancestor exists, and then no resize takes place.
            _resizeTarget = VisualTreeTools.TryFindParent<Window>(this);
        }


        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if((e.LeftButton == MouseButtonState.Pressed) && (e.ChangedButton == MouseButton.Left) && CheckCursorIsInBorderArea(e.GetPosition(this)))
            {
                if(_resizeTarget == null) return;

                // Positions are kept in screen coordinates because the control moves with the
                // window when Left or Top changes, which would shift control-relative positions.
                _mouseClickOrigin = PointToScreen(e.GetPosition(this));
                _windowDimensions = new Rect(_resizeTarget.Left, _resizeTarget.Top, _resizeTarget.ActualWidth, _resizeTarget.ActualHeight);

                CaptureMouse();                
            }
        }


        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            ReleaseMouseCapture();
        }


        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if(IsMouseCaptured == false)
            {
                SetCursorAndResizeModeByPosition(e.GetPosition(this));
                return;
            }

            if(_resizeTarget == null) return;
            SetDimensionsByPosition(PointToScreen(e.GetPosition(this)));
        }


        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            Mouse.OverrideCursor = null;
        }


        /// <summary>
        /// A NaN or infinite layout size counts as outside the border.
        /// </summary>
        private bool CheckCursorIsInBorderArea(Point position)
        {
            if (Double.IsNaN(ActualHeight) || Double.IsInfinity(ActualHeight)
                || Double.IsNaN(ActualWidth) || Double.IsInfinity(ActualWidth))
            { return false; }

            if ((position.X <= BorderThickness.Left) || (position.X >= (ActualWidth - BorderThickness.Right)))
            { return true; }

            if ((position.Y <= BorderThickness.Top) || (position.Y >= (ActualHeight - BorderThickness.Bottom)))
            { return true; }

            return false;
        }


        private void SetCursorAndResizeModeByPosition(Point position)
        {
            _mustMoveWindowTop = false;
            _mustMoveWindowLeft = false;
            Mouse.OverrideCursor = null;

            if (_resizeTarget == null) return;
            if (Double.IsNaN(ActualHeight) || Double.IsInfinity(ActualHeight)
                || Double.IsNaN(ActualWidth) || Double.IsInfinity(ActualWidth))
            { return; }

            // The checks run in order and later ones overwrite the cursor. A point near both top
            // and left ends as SizeNWSE with both flags set, while one near top and right gets
            // SizeNESW with only the top flag.
            if (position.Y < CORNER_RESIZE_SPACING)
            {
                Mouse.OverrideCursor = Cursors.SizeNS;
                _mustMoveWindowTop = true;
            }

            if (position.Y > (ActualHeight - CORNER_RESIZE_SPACING))
            {
                Mouse.OverrideCursor = Cursors.SizeNS;
            }

            if (position.X < CORNER_RESIZE_SPACING)
            {
                if (position.Y < CORNER_RESIZE_SPACING)
                {
                    Mouse.OverrideCursor = Cursors.SizeNWSE;
                    _mustMoveWindowTop = true;
                    _mustMoveWindowLeft = true;
                }
                else if (position.Y > (ActualHeight - CORNER_RESIZE_SPACING))
                {
                    Mouse.OverrideCursor = Cursors.SizeNESW;
                    _mustMoveWindowLeft = true;
                }
                else
                {
                    Mouse.OverrideCursor = Cursors.SizeWE;
                    _mustMoveWindowLeft = true;
                }
            }

            if (position.X > (ActualWidth - CORNER_RESIZE_SPACING))
            {
                if (position.Y < CORNER_RESIZE_SPACING)
                {
                    Mouse.OverrideCursor = Cursors.SizeNESW;
                    _mustMoveWindowTop = true;
                }
                else if (position.Y > (ActualHeight - CORNER_RESIZE_SPACING))
                {
                    Mouse.OverrideCursor = Cursors.SizeNWSE;
                }
                else
                {
                    Mouse.OverrideCursor = Cursors.SizeWE;
                }
            }
        }


        private void SetDimensionsByPosition(Point position)
        {
            if (Mouse.OverrideCursor == null) return;
            if (_resizeTarget == null) return;
            if (Double.IsNaN(_resizeTarget.ActualHeight) || Double.IsInfinity(_resizeTarget.ActualHeight)
                || Double.IsNaN(_resizeTarget.ActualWidth) || Double.IsInfinity(_resizeTarget.ActualWidth))
            { return; }

            // Stock names SizeNS, SizeWE, SizeNWSE and SizeNESW lose their prefix, so W matches
            // WE, NWSE and NESW, and N matches NS, NWSE and NESW. Each diagonal therefore changes
            // both width and height.
            var cursorDirection = Mouse.OverrideCursor.ToString().Replace("Size", string.Empty);

            if (cursorDirection.Contains("W"))
            {

                if (_mustMoveWindowLeft)
                {
                    // Left is set from the new width as the window's limits clamp it, so during a
                    // drag the right edge stays at the original Left + Width.
                    _resizeTarget.Left = _windowDimensions.Left + _windowDimensions.Width - Math.Min(Math.Max(_windowDimensions.Width - (position.X - _mouseClickOrigin.X), _resizeTarget.MinWidth), _resizeTarget.MaxWidth);
                    // With Left 100 and Width 400, dragging 50 to the left gives width 450 and
                    // Left 50, so the right edge stays at 500. Math.Max keeps the width from going
                    // negative.
                    _resizeTarget.Width = Math.Max(_windowDimensions.Width - (position.X - _mouseClickOrigin.X), 0);
                }
                else if (_mustMoveWindowLeft == false)
                {
                    // Right edge: the width grows by the horizontal drag, so 400 plus a 30-unit
                    // drag to the right gives 430.
                    _resizeTarget.Width = Math.Max(_windowDimensions.Width - (_mouseClickOrigin.X - position.X), 0);
                }
            }

            if (cursorDirection.Contains("N"))
            {

                if (_mustMoveWindowTop)
                {
                    // Same order as on the left edge: the bottom edge is held at Top + Height
                    // using the new height as the window's limits clamp it.
                    _resizeTarget.Top = _windowDimensions.Top + _windowDimensions.Height - Math.Min(Math.Max(_windowDimensions.Height - (position.Y - _mouseClickOrigin.Y), _resizeTarget.MinHeight), _resizeTarget.MaxHeight);
                    _resizeTarget.Height = Math.Max(_windowDimensions.Height - (position.Y - _mouseClickOrigin.Y), 0);
                }
                else if (_mustMoveWindowTop == false)
                {
                    // Bottom edge: the height grows by the vertical distance from the press point.
                    _resizeTarget.Height = Math.Max(_windowDimensions.Height - (_mouseClickOrigin.Y - position.Y), 0);
                }
            }
        }
    }
}
