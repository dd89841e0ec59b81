/*
 * Wraps one dockable view for binding by a dock host. It exposes the view's dock state and
 * capability flags with fallbacks when no view is set, writes the window position back to the
 * view, and keeps content visibility locally. Derived values do not follow the view by themselves;
 * RefreshState must be called to notify bindings after the view's state changes.
 */
using VelnoLin.Tools.Types;

namespace VelnoLin.Shell.Contracts.Layout
{
    public class DockModel : NotifyPropertyChangedBase, IDockModel
    {
        private IDockAbleViewCharacteristics _view;
        private bool _isContentVisible;

        public DockModel(IDockAbleViewCharacteristics view)
        {
            View = view;
        }

        /// <summary>
        ///     Die tatsächliche Ansicht, welche an das egal welche TabAreal übergeben wird.
        /// </summary>
        public IDockAbleViewCharacteristics View
        {
            get { return _view; }
            private set
            {
                // The view is set only by the constructor, so RefreshState runs there once, unless
                // the view passed is null.
                if (_view == value)
                {
                    return;
                }

                _view = value;
                RefreshState();
            }
        }

        public double WindowLeft
        {
            // Reads and writes go straight to the view's floating position; with no view the
            // getter reports 0 and writes are dropped. The setter raises no notification;
            // RefreshState covers WindowLeft and WindowTop.
            get { return View == null ? 0.0 : View.FloatingWindowLeft; }
            set
            {
                if (View == null)
                {
                    return;
                }
                View.FloatingWindowLeft = value;
            }
        }

        public double WindowTop
        {
            get { return View == null ? 0.0 : View.FloatingWindowTop; }
            set
            {
                if (View == null)
                {
                    return;
                }
                View.FloatingWindowTop = value;
            }
        }

        public bool IsDocked
        {
            // IsDocked and IsFloating both derive from the view's CurrentState, so at most one of
            // them is true; a null view makes both false.
            get
            {
                if (View == null)
                {
                    return false;
                }
                return View.CurrentState == DockAbleViewState.Docked;
            }
        }

        public bool IsDockAble
        {
            get
            {
                if (View == null)
                {
                    return false;
                }
                return View.IsDockAble;
            }
        }


        public bool IsPanelResizeAble
        {
            get
            {
                if (View == null)
                {
                    return false;
                }
                return View.IsPanelResizeAble;
            }
        }

        public bool IsWindowResizeAble
        {
            get
            {
                if (View == null)
                {
                    return false;
                }
                return View.IsWindowResizeAble;
            }
        }

        public virtual System.Windows.Controls.ScrollBarVisibility VerticalScrollBarVisibility
        {
            get
            { 
                // With no view the vertical scroll bar falls back to Visible, while the boolean
                // members fall back to false.
                if (View == null)
                {
                    return System.Windows.Controls.ScrollBarVisibility.Visible;
                }
                return View.VerticalScrollBarVisibility;
            }
        }

        public bool IsFloating
        {
            get
            {
                if (View == null)
                {
                    return false;
                }
                return View.CurrentState == DockAbleViewState.Floating;
            }
        }

        public bool IsFloatAble
        {
            get
            {
                if (View == null)
                {
                    return false;
                }
                return View.IsFloatAble;
            }
        }

        public bool IsContentVisible
        {
            get { return _isContentVisible; }
            set
            {
                // Raises PropertyChanged only on an actual change, so setting the same value twice
                // notifies once.
                if (value == _isContentVisible)
                {
                    return;
                }
                _isContentVisible = value;
                RaisePropertyChanged("IsContentVisible");
            }
        }

        /// <summary>
        ///     Aktualisiert die abhängigen Eigenschaften.
        /// </summary>
        public void RefreshState()
        {
            // Notifies bindings to re-read the view, the dock state flags, the resize flags and
            // the window position.
            RaisePropertyChanged("View");
            RaisePropertyChanged("IsDockAble");
            RaisePropertyChanged("IsDocked");
            RaisePropertyChanged("IsFloating");
            RaisePropertyChanged("IsPanelResizeAble");
            RaisePropertyChanged("IsWindowResizeAble");
            RaisePropertyChanged("WindowLeft");
            RaisePropertyChanged("WindowTop");
        }
    }
}
