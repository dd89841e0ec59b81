using System;
using System.Linq;
using System.Net;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Text;

namespace Evvovik.Api.Common.Client
{
    internal class WebApiHelper
    {
        /// <summary>
        /// For WebInvokes that not need a request content and that not return an object (an empty response and a void return).
        /// </summary>
        /// <param name="url"></param>
        /// <param name="verb"></param>
        /// <param name="urlEncodedParams"></param>
        /// <param name="paramName"></param>
        public static void WebInvoke(string url, string verb = "GET", object urlEncodedParams = null, string paramName = null)
        {
            WebInvoke<object>(url, verb, urlEncodedParams, paramName);
        }

        /// <summary>
        /// For WebInvokes that not need a request content but that return an object.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="verb"></param>
        /// <param name="urlEncodedParams"></param>
        /// <param name="paramName"></param>
        /// <returns></returns>
        public static TRes WebInvoke<TRes>(string url, string verb = "GET", object urlEncodedParams = null, string paramName = null)
        {
            var request = WebRequest.CreateHttp(GetCompleteUrl(url, urlEncodedParams, paramName));
            request.Method = verb;
            if (verb == "POST" || verb == "PUT")
            {
                request.ContentLength = 0;
            }
            return GetObjectOrDefaultFromResponse<TRes>(request.GetResponse());
        }

        /// <summary>
        /// For WebInvokes that need a request content and receive the response.
        /// </summary>
        /// <param name="payload"></param>
        /// <param name="url"></param>
        /// <param name="verb"></param>
        /// <param name="urlEncodedParams"></param>
        /// <param name="paramName"></param>
        /// <returns></returns>
        public static TRes WebInvoke<TPayload, TRes>(TPayload payload, string url, string verb, object urlEncodedParams = null, string paramName = null) 
        {
            var usedEncoding = Encoding.UTF8;
            var request = WebRequest.CreateHttp(GetCompleteUrl(url, urlEncodedParams, paramName));
            request.ContentType = string.Format("application/json; charset={0}", usedEncoding.WebName);
            var jsonString = JsonConvert.SerializeObject(payload);
            var messageBodyBytes = usedEncoding.GetBytes(jsonString);
            return UploadStream<TRes>(request, new MemoryStream(messageBodyBytes), verb);
        }

        /// <summary>
        /// For WebInvokes that need an InputStream as the body of the request and return the response.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="inputStream"></param>
        /// <param name="method"></param>
        /// <param name="urlEncodedParams"></param>
        /// <param name="paramName"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T UploadStream<T>(string url, Stream inputStream, string method, object urlEncodedParams = null, string paramName = null)
        {
            return UploadStream<T>(WebRequest.CreateHttp(GetCompleteUrl(url, urlEncodedParams, paramName)), inputStream, method);
        }

        /// <summary>
        /// For WebInvokes that need an InputStream as the body of the request and do NOT return the response.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="inputStream"></param>
        /// <param name="method"></param>
        /// <param name="urlEncodedParams"></param>
        /// <param name="paramName"></param>
        public static void UploadStream(string url, Stream inputStream, string method, object urlEncodedParams = null, string paramName = null)
        {
            // as we are not interested in the response in this case, the returned response is closed right away
            UploadStream(WebRequest.CreateHttp(GetCompleteUrl(url, urlEncodedParams, paramName)), inputStream, method).Close();
        }

        public static Stream TryDownloadStream(string url)
        {
            var request = WebRequest.CreateHttp(url);
            request.Method = "GET";
            var response = request.GetResponse();

            return response.ContentLength != 0 ? response.GetResponseStream() : null;
        }

        private static T UploadStream<T>(HttpWebRequest request, Stream inputStream, string method)
        {
            return GetObjectOrDefaultFromResponse<T>(UploadStream(request, inputStream, method));
        }

        private static WebResponse UploadStream(HttpWebRequest request, Stream inputStream, string method)
        {
            // turned off as we are handling the request with an inputstream, so the content length is set explicitly
            request.AllowWriteStreamBuffering = false;
            request.ContentLength = inputStream.Length;
            request.Method = method;

            using (var requestStream = request.GetRequestStream())
            {
                inputStream.CopyTo(requestStream);
                requestStream.Dispose();
                return request.GetResponse();
            }
        }

        private static T GetObjectOrDefaultFromResponse<T>(WebResponse response)
        {
            var responseString = TryGetStringFromResponse(response);
            return !string.IsNullOrWhiteSpace(responseString) ? DeserializeObject<T>(responseString) : default(T);
        }

        private static T DeserializeObject<T>(string responseString)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(responseString);
            }
            catch (JsonSerializationException)
            {
                var rootType = typeof(T);
                while (rootType.HasElementType)
                {
                    rootType = rootType.GetElementType();
                }
                if (rootType.Assembly == typeof(object).Assembly || !HasOnlyTypeNamesFrom(JToken.Parse(responseString), rootType.Assembly))
                {
                    throw;
                }
                var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };
                return (T)JsonConvert.DeserializeObject(responseString, settings);
            }
        }

        private static bool HasOnlyTypeNamesFrom(JToken token, Assembly assembly)
        {
            var typeProperty = token.Type == JTokenType.Object ? ((JObject)token).Property("$type") : null;
            if (typeProperty != null)
            {
                if (typeProperty.Value.Type != JTokenType.String)
                {
                    return false;
                }
                var type = Type.GetType((string)typeProperty.Value, false);
                if (type == null || !IsTypeFromAssembly(type, assembly))
                {
                    return false;
                }
            }
            return token.Children().All(child => HasOnlyTypeNamesFrom(child, assembly));
        }

        private static bool IsTypeFromAssembly(Type type, Assembly assembly)
        {
            if (type.IsArray)
            {
                return IsTypeFromAssembly(type.GetElementType(), assembly);
            }
            if (type.IsGenericType)
            {
                return (type.Assembly == assembly || type.Assembly == typeof(object).Assembly)
                       && type.GetGenericArguments().All(argument => IsTypeFromAssembly(argument, assembly));
            }
            return type.Assembly == assembly;
        }

        private static string TryGetStringFromResponse(WebResponse response)
        {
            if (response.ContentLength == 0)
            {
                return null;
            }

            var contentType = response.ContentType;
            var charSet = contentType != null ? new System.Net.Mime.ContentType(contentType).CharSet : null;
            var encoding = charSet != null ? Encoding.GetEncoding(charSet) : Encoding.UTF8;
            using (var streamReader = new StreamReader(response.GetResponseStream(), encoding))
            {
                return streamReader.ReadToEnd();
            }
        }

        private static string GetCompleteUrl(string url, object urlEncodedParams = null, string paramName = null)
        {
            if (urlEncodedParams == null)
            {
                return url;
            }

            var queryString = urlEncodedParams.ToQueryString(paramName);
            return url + queryString;
        }

        public class Nothing
        {
        }
    }
}
