/*
 * A one-way WPF converter that turns a Uri into an image loaded through ImageHelper, with
 * credentials attached only for HTTPS addresses. A null input or any failure while loading yields
 * DependencyProperty.UnsetValue, so the binding falls back instead of throwing.
 */
using VelnoLin.Presentation.Common;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.SidexisAssetConfiguration;
using System;
using System.Globalization;
using System.Net;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace WELVEZA.Converter
{
    [ValueConversion(typeof(Uri), typeof(BitmapImage))]
    public class UncachedImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }

            try
            {
                // A value that is not a Uri makes this cast throw, and the catch below turns that
                // into UnsetValue.
                var uri = (Uri)value;

                // For example, an https address is sent the configured user id and access token,
                // while an http or file address gets no credential.
                return uri?.Scheme == Uri.UriSchemeHttps
                    ? ImageHelper.LoadFromUri(uri,
                                              new NetworkCredential(SidexisAssetConfiguration.UserId,
                                                                    SidexisAssetConfiguration.AccessToken))
                    : ImageHelper.LoadFromUri(uri, null);
            }
            catch (Exception)
            {
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
