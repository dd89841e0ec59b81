#pragma warning disable

using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// Base class for any view that displays a summary of a given piece of information.
    ///
    /// The Show() method will fade (in) the view displaying the information passed to
    /// this view (using the DisplayInfo property).
    ///
    /// The Hide() method will fade (out) the view and set its Visibility to Collapsed
    /// at the end, unless the view is fixed.
    ///
    /// The Fix() method will freeze the view. From now on Hide() has no effect other than
    /// displaying the fixed information again. The view is shown (faded in) and displays 
    /// the information given by the property DisplayInfo relevant at the time the Fix() 
    /// method was called.
    ///
    /// This way the controller-code does not have to determine if the DisplayInfo is set 
    /// but simply has to call Fix() in case of a click and Hide() in case of a mouse-out.
    ///
    /// The Release() method unfreezes the view and fades it out.
    /// </summary>
    /// <typeparam name="TDisplayInfo"></typeparam>
    public abstract class SummaryDisplay<TDisplayInfo> : System.Windows.Controls.UserControl
    {
        #region Fields

        /// <summary>
        /// Show uses this current value, while Hide and Fix use _fixedDisplayInfo.
        /// </summary>
        private TDisplayInfo _displayInfo;
        private TDisplayInfo _fixedDisplayInfo;
        private bool _hasFixedDisplayInfo;
        /// <summary>
        /// Tracks the intent rather than the Visibility property, so a fade-out finishing after a
        /// newer fade-in does not collapse the view.
        /// </summary>
        private bool _isVisible;

        #endregion Fields

        #region Constructors

        protected SummaryDisplay()
        {
            _hasFixedDisplayInfo = false;
            _isVisible = false;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The information passed to the view must be passed using this property or
        /// by fixing this view to a given information.
        /// </summary>
        public TDisplayInfo DisplayInfo { get { return _displayInfo; } set { _displayInfo = value; } }

        #endregion Properties
        
        #region Public Methods

        /// <summary>
        /// Displays this view with a fade-in effect.
        /// </summary>
        public void Show()
        {
            Display(_displayInfo);
            FadeIn();
        }

        /// <summary>
        /// Fades out this view (collapsing it at the end), unless it is fixed.
        /// </summary>
        public void Hide()
        {
            if (_hasFixedDisplayInfo)
            {
                // When fixed, Hide redraws the fixed information. It does not fade, because the
                // view is already shown by Fix.
                Display(_fixedDisplayInfo);
                return;
            }

            FadeOut();
        }

        /// <summary>
        /// This results in this view to "freeze" and to display the current DisplayInfo
        /// until Release() is called.
        /// </summary>
        public void Fix()
        {
            // Captures the current value, so later DisplayInfo changes do not affect the fixed
            // display until Release.
            _fixedDisplayInfo = _displayInfo;
            _hasFixedDisplayInfo = true;

            Display(_fixedDisplayInfo);
            FadeIn();
        }

        /// <summary>
        /// Releases this view from being "frozen" and fades it out.
        /// </summary>
        public void Release()
        {
            // Release does not redraw anything; the view keeps its last content while fading out.
            _hasFixedDisplayInfo = false;
            FadeOut();
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// How to display the information is left to the implementing class.
        /// </summary>
        /// <param name="info"></param>
        protected abstract void Display(TDisplayInfo info);

        #endregion Protected Methods

        #region Private Methods

        private CircleEase _ease = new CircleEase() { EasingMode = EasingMode.EaseInOut };

        private void FadeIn()
        {
            _isVisible = true;
            // Visibility must be restored before animating, because a completed fade-out may have
            // collapsed the view.
            Visibility = Visibility.Visible;
            DoubleAnimation opacityAnimation = new DoubleAnimation
            {
                To = 1.0,
                Duration = new Duration(TimeSpan.FromMilliseconds(150)),
                EasingFunction = _ease
            };
            // BeginAnimation replaces any running opacity animation, so the fade starts from the
            // current opacity. A replaced fade-out does not fire Completed.
            BeginAnimation(OpacityProperty, opacityAnimation);
        }

        private void FadeOut()
        {
            _isVisible = false;
            DoubleAnimation opacityAnimation = new DoubleAnimation
            {
                To = 0.0,
                Duration = new Duration(TimeSpan.FromMilliseconds(150)),
                EasingFunction = _ease
            };
            opacityAnimation.Completed += OnFadeOutCompleted;
            BeginAnimation(OpacityProperty, opacityAnimation);
        }

        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            // A fade-in started during the 150 ms fade-out sets _isVisible again, which keeps the
            // view from collapsing here.
            if (!_isVisible)
            {
                Visibility = Visibility.Collapsed;
            }
        }

        #endregion Private Methods
    }
}
