/*
 * Turns a VolumeOrMultipleFileCapability into the question text for the import selection dialog,
 * using the same ordered flag tests as the header converter. It also accepts the capability as the
 * converter parameter when the bound value is not one. The fallback and null rules match the
 * header converter, and only the one-way conversion is supported.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Windows.Data;
using Evvovik.ImportModule.HelperTypes;

namespace Evvovik.ImportModule.Converter
{
    public class VolumeOrMultipleFileQuestionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is VolumeOrMultipleFileCapability || parameter is VolumeOrMultipleFileCapability)
            {
                // When both the value and the parameter are capabilities, the bound value is used
                // and the parameter is ignored.
                var capability = value is VolumeOrMultipleFileCapability
                    ? (VolumeOrMultipleFileCapability) value
                    : (VolumeOrMultipleFileCapability) parameter;
                if (capability.HasFlag(VolumeOrMultipleFileCapability.VolumeOrMultipleFiles))
                    return Resources.Properties.Resources.VolumeOrSingleExposureQuestion;

                if (capability.HasFlag(VolumeOrMultipleFileCapability.MultipleFiles))
                    return Resources.Properties.Resources.ImportSelectionAsMultipleFilesQuestion;

                if (capability.HasFlag(VolumeOrMultipleFileCapability.Volume))
                    return Resources.Properties.Resources.ImportSelectionAsVolumeQuestion;

                if (capability.HasFlag(VolumeOrMultipleFileCapability.AbortOnly))
                    return Resources.Properties.Resources.ImportSelectionAbortQuestion;

                // Unlike the header converter, this falls back to the capability chosen above,
                // which may come from the parameter.
                return capability.ToString();
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
