/*
 * Sends HTTP requests through HttpWebRequest and maps JSON responses back to objects. Apart from
 * TryDownloadStream, each public method first builds the address in GetCompleteUrl, which appends
 * a query string from UrlEncoder when parameters are given. Calls that carry a body then go
 * through the private UploadStream, which writes a stream of known length without buffering.
 * Responses are read as text in the charset of their content type and deserialized with
 * Newtonsoft.Json; an empty body gives default(T).
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mime;
using System.Text;
using Newtonsoft.Json;

namespace VelnoLin.Api.DeviceService.V2.Client
{
    class WebApiHelper
    {
        public static void WebInvoke(object url, string verb = "GET",
           object urlEncodedParams = null, string paramName = null)
        {
            // Reuses the generic form with object, so a non-empty response body is still read and
            // parsed before the result is dropped.
            WebInvoke<object>(url, verb, urlEncodedParams, paramName);
        }

        public static TRes WebInvoke<TRes>(object url, string verb = "GET",
                           object parameters = null, string paramName = null)
        {
            var urlEncodedParamsString = GetCompleteUrl(url, parameters, paramName);

            var request = WebRequest.CreateHttp(urlEncodedParamsString);
            request.Method = verb;

            // POST and PUT here carry no body, so the request states a zero length explicitly.
            if (verb == "POST" || verb == "PUT")
            {
                request.ContentLength = 0;
            }

            var response = request.GetResponse();

            return GetObjectOrDefaultFromResponse<TRes>(response);
        }

        public static TRes WebInvoke<TPayload, TRes>(TPayload payload, object url, object verb
                                                   , object urlEncodedParams = null, string paramName = null)
        {
            var encoding = System.Text.Encoding.UTF8;

            var request = WebRequest.CreateHttp(GetCompleteUrl(url, urlEncodedParams, paramName));
            request.ContentType = string.Format("application/json; charset={0}", encoding.WebName);

            var serializedObject = JsonConvert.SerializeObject(payload);
            var input = encoding.GetBytes(serializedObject);

            // A MemoryStream gives the known Length that the private UploadStream needs for
            // ContentLength.
            var inputStream = new MemoryStream(input);

            // With three arguments this binds to the private UploadStream<T>(request, stream,
            // method), because C# prefers an overload that needs no optional parameters over the
            // public one taking a URL. The UploadStream calls below bind the same way, so adding
            // parameters to either set could change which one runs.
            return UploadStream<TRes>(request, inputStream, verb);
        }

        public static T UploadStream<T>
            (object url, object inputStream, object method, object urlEncodedParams = null, string paramName = null)
        {
            var completeUrl = GetCompleteUrl(url, urlEncodedParams, paramName);
            var request = WebRequest.CreateHttp(completeUrl);
            var response = UploadStream(request, inputStream, method);

            return GetObjectOrDefaultFromResponse<T>(response);
        }

        public static void UploadStream
            (object url, object inputStream, object method, object urlEncodedParams = null, string paramName = null)
        {
            var completeUrl = GetCompleteUrl(url, urlEncodedParams, paramName);

            // The response is closed without being read, since this overload returns nothing.
            UploadStream(WebRequest.CreateHttp(completeUrl), inputStream, method).Close();
        }

        public static Stream TryDownloadStream(object url)
        {
            WebResponse response;
            try
            {
                // Any exception, including a WebException for an error status, makes the method
                // return null instead of throwing.
                var httpWebRequest = (HttpWebRequest)WebRequest.Create((string)url);
                httpWebRequest.Method = "GET";
                response = httpWebRequest.GetResponse();
                // ContentLength is -1 when the server sends no length, so such responses still
                // return a stream, which the caller then owns.
                if (response.ContentLength == 0)
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }

            return response.GetResponseStream();
        }

        private static T UploadStream<T>(object request, object inputStream, object method)
        {
            var response = UploadStream(request, inputStream, method);

            return GetObjectOrDefaultFromResponse<T>(response);
        }

        private static WebResponse UploadStream(object request, object inputStream, object method)
        {
            WebResponse response;

            ((HttpWebRequest)request).AllowWriteStreamBuffering = false;
            ((WebRequest)request).ContentLength = ((Stream)inputStream).Length;
            ((WebRequest)request).Method = (string)method;

            using (var contentStream = ((WebRequest)request).GetRequestStream())
            {
                ((Stream)inputStream).CopyTo(contentStream);
                contentStream.Dispose();

                response = ((WebRequest)request).GetResponse();
            }

            return response;
        }

        private static T GetObjectOrDefaultFromResponse<T>(object response)
        {
            var responseString = TryGetStringFromResponse(response);

            // A null or whitespace body gives default(T), e.g. null for a class or 0 for int.
            var result = string.IsNullOrWhiteSpace(responseString)
                ? default
                : DeserializeObject<T>(responseString);

            return result;
        }

        private static T DeserializeObject<T>(object responseString)
        {
            try
            {
                // Only a JsonSerializationException triggers the retry below; malformed JSON
                // raises JsonReaderException, which is not caught here.
                return JsonConvert.DeserializeObject<T>((string)responseString);
            }
            catch (JsonSerializationException)
            {
                // Type names are read only into the expected type T, so each named type must fit
                // the type declared where it stands, e.g. a kind of the abstract QualityCheckInfo.
                var settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.All
                };

                return JsonConvert.DeserializeObject<T>((string)responseString, settings);
            }
        }

        private static string TryGetStringFromResponse(object response)
        {
            Encoding encoding = null;

            // An unknown length of -1 is still read; only a declared zero yields null.
            if (((WebResponse)response).ContentLength != 0)
            {
                var responseContentType = ((WebResponse)response).ContentType;

                if (responseContentType != null)
                {
                    var contentType = new ContentType(responseContentType);
                    // For example, a content type of application/json; charset=utf-16 is read as
                    // UTF-16, while one without a charset falls back to UTF-8.
                    encoding = contentType.CharSet != null
                        ? Encoding.GetEncoding(contentType.CharSet)
                        : Encoding.UTF8;
                }
                else
                {
                    encoding = Encoding.UTF8;
                }

                using (var read = new StreamReader(((WebResponse)response).GetResponseStream(), encoding))
                {
                    return ((TextReader)read).ReadToEnd();
                }
            }

            return null;

        }

        private static string GetCompleteUrl(object url, object urlEncodedParams = null, string paramName = null)
        {
            var encodedParamsString = urlEncodedParams == null
                ? string.Empty
                : UrlEncoder.ToQueryString(urlEncodedParams, paramName);

            // For example, url "base/items" with a parameters object whose Id is 3 and no
            // paramName gives "base/items?Id=3".
            return (string)url + encodedParamsString;
        }

        public class Nothing
        {
        }
    }
}
