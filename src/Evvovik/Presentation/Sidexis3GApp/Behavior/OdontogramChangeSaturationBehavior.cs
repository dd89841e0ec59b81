/*
 * Tints a ToggleButton with a GrayscaleEffect whose DesaturationFactor follows the button's
 * checked state and mouse hover. The constructor reads the two factors from the
 * OdontogramConfiguration section. They default to 0.4 for unchecked and 1 for checked when the
 * section or a key is missing or unparsable. While IsEnabled is true, checking or unchecking
 * applies the matching factor, and hovering swaps to the other state's factor until the mouse
 * leaves. Turning IsEnabled off clears the button's Effect. An indeterminate (null) IsChecked
 * leaves whatever effect is already set.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using VelnoLin.Presentation.Controls.Odontogram;
using VelnoLin.Tools;
using System.Globalization;

namespace Evvovik.Presentation.Sidexis3GApp.Behavior
{
    internal class OdontogramChangeSaturationBehavior : Behavior<ToggleButton>
    {
        private readonly double _saturationUnselectedItem;
        private readonly double _saturationSelectedItem;

        public OdontogramChangeSaturationBehavior()
        {
            var section = ConfigurationManager.GetSection("OdontogramConfiguration") as NameValueCollection;
            if (section != null)
            {
                // Parsing uses the invariant culture, so the configured value needs a dot as its
                // decimal point, e.g. "0.25" gives 0.25. A missing key yields null, TryParse
                // fails, and the default applies.
                if (!double.TryParse(section.Get("SaturationUnselectedItem"), NumberStyles.Any, CultureInfo.InvariantCulture, out _saturationUnselectedItem))
                {
                    _saturationUnselectedItem = 0.4d;
                }
                if (!double.TryParse(section.Get("SaturationSelectedItem"), NumberStyles.Any, CultureInfo.InvariantCulture, out _saturationSelectedItem))
                {
                    _saturationSelectedItem = 1d;
                }
            }
            else
            {
                _saturationUnselectedItem = 0.4d;
                _saturationSelectedItem = 1d;
            }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        /// The change callback is IsEnabledChanged. It only acts once the behavior is attached, so
        /// OnAttached replays a true value set earlier.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyPropertyUtil.Register<bool, OdontogramChangeSaturationBehavior>(e => e.IsEnabled, IsEnabledChanged);

        private static void IsEnabledChanged(OdontogramChangeSaturationBehavior odontogramChangeSaturationBehavior, bool oldValue, bool newValue)
        {
            // The property can be set from XAML before attachment. OnAttached then calls this
            // method again with newValue true.
            if (odontogramChangeSaturationBehavior.AssociatedObject == null)
                return;

            if (!newValue)
            {
                // Disabling drops the whole Effect, not just the factor, so a later enable has to
                // create a fresh GrayscaleEffect.
                odontogramChangeSaturationBehavior.AssociatedObject.Effect = null;
            }
            else
            {
                // Indeterminate state: no factor is applied and the current effect stays.
                if (!odontogramChangeSaturationBehavior.AssociatedObject.IsChecked.HasValue)
                    return;

                if (odontogramChangeSaturationBehavior.AssociatedObject.IsChecked.Value)
                {
                    odontogramChangeSaturationBehavior.SetSaturationForSelectedItem();
                }
                else
                {
                    odontogramChangeSaturationBehavior.SetSaturationForUnSelectedItem();
                }
            }
        }

        private void SetSaturationForSelectedItem()
        {
            SetDesaturation(_saturationSelectedItem);
        }

        private void SetSaturationForUnSelectedItem()
        {
            SetDesaturation(_saturationUnselectedItem);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeave += OnMouseLeave;
            AssociatedObject.MouseEnter += OnMouseEnter;
            AssociatedObject.Checked += OnCheckStatusChanged;
            AssociatedObject.Unchecked += OnCheckStatusChanged;
            // Catches up on an IsEnabled value that was set while AssociatedObject was still null,
            // because the callback ignored it then.
            if (IsEnabled)
                IsEnabledChanged(this, false, true);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeave -= OnMouseLeave;
            AssociatedObject.MouseEnter -= OnMouseEnter;
            AssociatedObject.Checked -= OnCheckStatusChanged;
            AssociatedObject.Unchecked -= OnCheckStatusChanged;
        }

        private void OnCheckStatusChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            // Checked and Unchecked both land here. The new state decides the factor, and a null
            // state is ignored.
            if (!AssociatedObject.IsChecked.HasValue)
                return;

            if (AssociatedObject.IsChecked.Value)
            {
                SetSaturationForSelectedItem();
            }
            else
            {
                SetSaturationForUnSelectedItem();
            }
        }

        private void SetDesaturation(double value)
        {
            // Every path that applies a factor goes through here. While disabled, hover and check
            // events change nothing.
            if (!IsEnabled)
                return;

            // Reuses the existing GrayscaleEffect so repeated hovers only update the factor. Any
            // other Effect type on the button is replaced.
            var grayscale = AssociatedObject.Effect as GrayscaleEffect ?? new GrayscaleEffect();

            AssociatedObject.Effect = grayscale;
            grayscale.DesaturationFactor = value;
        }

        /// <summary>
        /// Hover previews the opposite state. A checked button shows the unselected factor (0.4 by
        /// default), and an unchecked one shows the selected factor (1 by default).
        /// </summary>
        private void OnMouseEnter(object sender, MouseEventArgs mouseEventArgs)
        {
            if (!AssociatedObject.IsChecked.HasValue)
                return;

            if (AssociatedObject.IsChecked.Value)
            {
                SetSaturationForUnSelectedItem();
            }
            else
            {
                SetSaturationForSelectedItem();
            }
        }

        /// <summary>
        /// Restores the factor for the button's actual state, undoing the swap made on mouse enter.
        /// </summary>
        private void OnMouseLeave(object sender, MouseEventArgs mouseEventArgs)
        {
            if (!AssociatedObject.IsChecked.HasValue)
                return;

            if (AssociatedObject.IsChecked.Value)
            {
                SetSaturationForSelectedItem();
            }
            else
            {
                SetSaturationForUnSelectedItem();
            }
        }
    }
}
