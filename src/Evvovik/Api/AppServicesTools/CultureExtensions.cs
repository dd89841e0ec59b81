using System.Globalization;
using System.Net;
using System.Threading;
using System.Web.Http;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServicesTools
{
    public static class CultureExtensions
    {
        /// <summary>
        /// The culture that a request asks for by its ISO name, or the culture of the serving thread when
        /// none is given. The result becomes the thread's UI culture, so the resources read afterwards
        /// come in that language. An unknown name is a bad request.
        /// </summary>
        public static CultureInfo GetCurrentCulture(this ApiController controller, string resourceCulture)
        {
            if (string.IsNullOrWhiteSpace(resourceCulture))
            {
                return Thread.CurrentThread.CurrentUICulture;
            }

            CultureInfo culture;
            try
            {
                culture = CultureInfo.GetCultureInfo(resourceCulture);
            }
            catch (CultureNotFoundException)
            {
                throw controller.HttpException(HttpStatusCode.BadRequest, $"Unknown culture '{resourceCulture}'.");
            }

            Thread.CurrentThread.CurrentUICulture = culture;
            return culture;
        }
    }
}
