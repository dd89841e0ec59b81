/*
 * Performs the client's HTTP exchanges over HttpWebRequest. Each call builds its URL, optionally
 * adding a query string from UrlEncoder, and sends no body, a UTF-8 JSON payload or a raw stream
 * with a fixed Content-Length. The reply is decoded with the charset named in its Content-Type and
 * deserialized with Json.NET. An empty body gives default(T).
 */
using System.Net.Mime;

namespace Evvovik.Api.Common.Client {
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    internal class WebApiHelper {
        /// <summary>
        /// Result type for calls whose reply is not used. An empty body comes back as null.
        /// </summary>
        public class Nothing {}

        public static void WebInvoke(string url, string verb = "GET", object urlEncodedParams = null, string paramName = null) {
            // Delegates with object as the result type, so any reply body is parsed and then
            // dropped.
            WebInvoke<object>(url, verb, urlEncodedParams, paramName);
        }

        public static TRes WebInvoke<TRes>(string url,
                                           string verb = "GET", object urlEncodedParams = null,
                                           string paramName = null) {
            var req = WebRequest.CreateHttp(GetCompleteUrl(url, urlEncodedParams, paramName));
            req.Method = verb;

            if (verb == "POST" || verb == "PUT") {
                // No request stream is opened here, so a zero Content-Length is declared for the
                // verbs that normally carry a body.
                req.ContentLength = 0; // content that is not consumed should be empty
            }

            var response = req.GetResponse();
            return GetObjectOrDefaultFromResponse<TRes>(response);
        }

        public static TRes WebInvoke<TPayload, TRes>(TPayload payload, string url, string verb, object urlEncodedParams = null, string paramName = null) {
            var encoding = Encoding.UTF8;
            var req = WebRequest.CreateHttp(GetCompleteUrl(url, urlEncodedParams, paramName));

            // Encoding.UTF8.WebName is "utf-8", so the header matches the bytes produced below.
            req.ContentType = $"application/json; charset={encoding.WebName}";

            var payloadString = JsonConvert.SerializeObject(payload);
            var bytes = encoding.GetBytes(payloadString);
            return UploadStream<TRes>(req, new MemoryStream(bytes), verb);
        }

        public static T UploadStream<T>(string url, Stream inputStream, string method,
                                               object urlEncodedParams = null, string paramName = null) {
            return UploadStream<T>(WebRequest.CreateHttp(GetCompleteUrl(url, urlEncodedParams, paramName)), inputStream, method);
        }

        public static void UploadStream(string url, Stream inputStream, string method,
            object urlEncodedParams = null, string paramName = null) {
            // The response is disposed at once, and its body is never read.
            using (UploadStream(WebRequest.CreateHttp(GetCompleteUrl(url, urlEncodedParams, paramName)), inputStream, method)) {
            }
        }

        public static Stream TryDownloadStream(string url) {
            var webRequest = WebRequest.CreateHttp(url);
            webRequest.Method = "GET";

            var webResponse = webRequest.GetResponse();
            // Only a declared length of exactly 0 gives null. An unknown length (-1) still returns
            // the stream, which the caller must close.
            return webResponse.ContentLength != 0 ? webResponse.GetResponseStream() : null;
        }

        private static T UploadStream<T>(HttpWebRequest request, Stream inputStream, string method) {
            var response = UploadStream(request, inputStream, method);
            return GetObjectOrDefaultFromResponse<T>(response);
        }

        private static WebResponse UploadStream(HttpWebRequest request, Stream inputStream, string method) {
            // With buffering off, the body goes straight to the network. Content-Length and Method
            // are therefore set before GetRequestStream, and the input's Length has to match what
            // CopyTo writes from its current position.
            request.AllowWriteStreamBuffering = false;
            request.ContentLength = inputStream.Length;
            request.Method = method;
            using (var requestStream = request.GetRequestStream()) {
                inputStream.CopyTo(requestStream);
                // The request stream is closed before GetResponse, so the body is complete when
                // the response is requested.
                requestStream.Dispose();

                var response = request.GetResponse();
                return response;
            }
        }

        private static T GetObjectOrDefaultFromResponse<T>(WebResponse response) {
            using (response) {
                var responseString = TryGetStringFromResponse(response);
                // Empty or whitespace bodies give default(T): null for classes, Guid.Empty for
                // Guid.
                return !string.IsNullOrWhiteSpace(responseString) ? DeserializeObject<T>(responseString) : default(T);
            }
        }

        private static T DeserializeObject<T>(string responseString) {
            try {
                var result = JsonConvert.DeserializeObject<T>(responseString);
                return result;
            }
            catch (JsonSerializationException) {
                // The retry with embedded type names runs only when every "$type" in the reply
                // names a known type; otherwise the first error is rethrown. The untyped result is
                // cast to T, which throws InvalidCastException on a mismatch.
                if (!HasOnlyKnownTypeNames(responseString))
                    throw;

                var resultSettings = new JsonSerializerSettings {
                    TypeNameHandling = TypeNameHandling.All
                };
                return (T) JsonConvert.DeserializeObject(responseString, resultSettings);
            }
        }

        private static bool HasOnlyKnownTypeNames(string json) {
            var root = JToken.Parse(json) as JContainer;
            if (root == null)
                return true;

            // A "$type" whose value is not a string, or that names a type Type.GetType cannot
            // resolve, makes the whole check fail.
            return root.DescendantsAndSelf()
                       .OfType<JProperty>()
                       .Where(p => p.Name == "$type")
                       .All(p => p.Value.Type == JTokenType.String && IsKnownType(Type.GetType((string) p.Value, false)));
        }

        private static bool IsKnownType(Type type) {
            if (type == null)
                return false;
            if (type.IsArray)
                return IsKnownType(type.GetElementType());
            if (type.IsGenericType && !type.GetGenericArguments().All(IsKnownType))
                return false;

            // Arrays are judged by their element type, and generics also by all their arguments.
            // For example, List<Guid> passes, while Nullable<int> fails because it lives in
            // namespace System outside this assembly.
            return type.Assembly == typeof(WebApiHelper).Assembly
                   || (type.IsGenericType && type.Namespace == "System.Collections.Generic")
                   || type.IsPrimitive || type == typeof(string) || type == typeof(Guid) || type == typeof(DateTime);
        }

        private static string TryGetStringFromResponse(WebResponse response) {
            if (response.ContentLength == 0)
                return null;

            // strange magic to convert contentType e. g. "application/json;charset=utf-8" to an Encoding object
            var contentType = response.ContentType;
            var charSet = !string.IsNullOrEmpty(contentType) ? new ContentType(contentType).CharSet : null;
            // With no charset in the header, UTF-8 is assumed. An unknown charset name makes
            // GetEncoding throw.
            var encoding = !string.IsNullOrEmpty(charSet) ? Encoding.GetEncoding(charSet) : Encoding.UTF8;

            using (var responseStream = response.GetResponseStream()) {
                using (var sr = new StreamReader(responseStream, encoding)) {
                    return sr.ReadToEnd();
                }
            }
        }

        private static string GetCompleteUrl(string url, object urlEncodedParams = null, string paramName = null) {
            // Without parameters, the URL is used unchanged. Otherwise the query string, which
            // begins with "?", is appended directly.
            if (urlEncodedParams == null)
                return url;

            var encodedParams = UrlEncoder.ToQueryString(urlEncodedParams, paramName);
            return url + encodedParams;
        }
    }
}
