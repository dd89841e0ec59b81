/*
 * WPF value converter that turns a bound Uri into an image through ImageHelper.LoadFromUri. HTTPS
 * addresses are loaded with a NetworkCredential built from SidexisAssetConfiguration's UserId and
 * AccessToken, and other schemes are loaded without credentials. Null input or any exception
 * during loading yields DependencyProperty.UnsetValue, so the binding does not get a broken image.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.SidexisAssetConfiguration;
using System;
using System.Net;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using VelnoLin.Presentation.Common;


namespace Evvovik.Api.AppServices.CommonClientModule.Converter
{
    [ValueConversion(typeof(Uri), typeof(BitmapImage))]
    public class SidexisUriConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }

            try
            {
                // A value that is not a Uri makes this cast throw, and the catch turns that into
                // UnsetValue.
                var uri = (Uri)value;
                if (uri?.Scheme == Uri.UriSchemeHttps)
                {
                    var credentials = new NetworkCredential(SidexisAssetConfiguration.UserId, SidexisAssetConfiguration.AccessToken);
                    return ImageHelper.LoadFromUri(uri, credentials);
                }
                return ImageHelper.LoadFromUri(uri, null);
            }
            catch (Exception)
            {
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
