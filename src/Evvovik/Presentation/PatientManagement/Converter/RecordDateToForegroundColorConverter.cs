/*
 * Turns a record date, a list of thresholds and a framework element from a multi-binding into a
 * foreground brush. The thresholds are walked in order to pick one, whose color string is parsed
 * into a frozen brush and cached per threshold. Bindings that are not ready get Binding.DoNothing,
 * and other bad input yields white.
 */
namespace Evvovik.Presentation.PatientManagement.Converter
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    using Evvovik.Business.PatientManagement.Contracts;

    public class RecordDateToForegroundColorConverter : IMultiValueConverter
    {
        /// <summary>
        /// Keyed by Threshold equality, so each distinct threshold's color is parsed once and the
        /// cache grows with the thresholds seen.
        /// </summary>
        private readonly Dictionary<Threshold, Brush> _brushCache = new Dictionary<Threshold, Brush>();
        private BrushConverter _converter = new BrushConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly three values are required; a null or unset entry means the binding is not
            // ready yet, and DoNothing keeps the current value.
            if (values == null || values == DependencyProperty.UnsetValue || values.Any(value => value == null || value == DependencyProperty.UnsetValue)
                || values.Count() != 3)
            {
                return Binding.DoNothing;
            }

            Brush defaultBrush = new SolidColorBrush(Colors.White);

            // A first value that is not a DateTime falls back to MinValue instead of failing.
            DateTime time = DateTime.MinValue;
            if (values[0] is DateTime)
            {
                time = (DateTime)values[0];
            }

            var thresholds = values[1] as IEnumerable<Threshold>;
            if (thresholds == null)
            {
                return defaultBrush;
            }

            // The third value is only type-checked here and never read afterwards.
            if (!(values[2] is FrameworkElement))
            {
                return defaultBrush;
            }

            // For thresholds A, B and C where only B matches, the loop breaks with A selected. If
            // A matches first, none is selected and white is returned. If none match, C is
            // selected.
            Threshold currentThreshold = null;

            // get the right threshold to the corresponding time
            foreach (var th in thresholds)
            {
                if (th.TimePeriod != null && th.TimePeriod.IsBetween(time, DateTime.Now))
                {
                    break;
                }

                currentThreshold = th;
            }

            // build threshold brush
            if (currentThreshold != null && !this._brushCache.ContainsKey(currentThreshold))
            {
                // An unparseable color throws NotSupportedException, which is swallowed, so the
                // threshold stays uncached, white is returned and parsing is retried on the next
                // call.
                try
                {
                    var brush = this._converter.ConvertFromString(currentThreshold.Color) as SolidColorBrush;
                    if (brush != null && brush.CanFreeze)
                    {
                        // A frozen brush is read-only, so one cached instance can be shared by
                        // every bound element.
                        brush.Freeze();
                    }

                    this._brushCache.Add(currentThreshold, brush);
                }
                catch (NotSupportedException)
                {
                    // do not throw exeptions in a converter
                }
            }

            if (currentThreshold != null && this._brushCache.ContainsKey(currentThreshold))
            {
                return this._brushCache[currentThreshold];
            }

            return Brushes.White;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Convert back value combination not supported
            throw new NotSupportedException("Convert back not supported");
        }
    }
}
