/*
 * Turns a VolumeOrMultipleFileCapability into the header text for the import selection dialog. The
 * flags are tested in a fixed order and the first one present wins. A capability value that
 * matches none of the four falls back to its enum text. Any other input, including null, yields
 * null. Only the one-way conversion is supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Evvovik.ImportModule.HelperTypes;

namespace Evvovik.ImportModule.Converter
{
    public class VolumeOrMultipleFileHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is VolumeOrMultipleFileCapability)
            {
                var capability = (VolumeOrMultipleFileCapability) value;
                // HasFlag is true when every bit of its argument is set in the value, so a value
                // can pass several of these tests. The first passing test decides, which means
                // reordering the checks changes the header that value gets.
                if (capability.HasFlag(VolumeOrMultipleFileCapability.VolumeOrMultipleFiles))
                    return Resources.Properties.Resources.VolumeOrSingleExposureHeader;

                if (capability.HasFlag(VolumeOrMultipleFileCapability.MultipleFiles))
                    return Resources.Properties.Resources.ImportSelectionAsMultipleFilesHeader;

                if (capability.HasFlag(VolumeOrMultipleFileCapability.Volume))
                    return Resources.Properties.Resources.ImportSelectionAsVolumeHeader;

                if (capability.HasFlag(VolumeOrMultipleFileCapability.AbortOnly))
                    return Resources.Properties.Resources.ImportSelectionAbortHeader;

                // A value that matches none of the tests shows its enum name or number, not a
                // resource string.
                return value.ToString();
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
