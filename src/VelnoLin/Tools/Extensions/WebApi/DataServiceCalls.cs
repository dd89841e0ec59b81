using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using VelnoLin.Tools.Extensions.WebApi.Serialization;

namespace VelnoLin.Tools.Extensions.WebApi
{
    /// <summary>
    /// The messages of a data service call over HTTP: a POST to <c>{service}/{method}</c> whose body holds the call's
    /// arguments, and an answer that holds its result. Each value is written with its type's name and the serializer's
    /// bytes; streams go as their bytes, cancellation tokens stay on their side.
    /// </summary>
    public static class DataServiceMessage
    {
        public static byte[] Write(ISerializer serializer, params object[] values)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(values.Length);
                foreach (var value in values.Select(v => v is Stream s ? ReadAll(s) : Materialize(v)))
                {
                    writer.Write(value == null ? string.Empty : value.GetType().AssemblyQualifiedName);
                    var bytes = new byte[0];
                    if (value != null)
                    {
                        using (var content = new MemoryStream())
                        {
                            serializer.Serialize(content, value, value.GetType());
                            bytes = content.ToArray();
                        }
                    }

                    writer.Write(bytes.Length);
                    writer.Write(bytes);
                }

                writer.Flush();
                return stream.ToArray();
            }
        }

        public static object[] Read(ISerializer serializer, byte[] message)
        {
            using (var reader = new BinaryReader(new MemoryStream(message), Encoding.UTF8))
            {
                var values = new object[reader.ReadInt32()];
                for (var i = 0; i < values.Length; i++)
                {
                    var typeName = reader.ReadString();
                    var bytes = reader.ReadBytes(reader.ReadInt32());
                    values[i] = typeName.Length == 0 ? null : serializer.Deserialize(new MemoryStream(bytes), Type.GetType(typeName, true));
                }

                return values;
            }
        }

        /// <summary>
        /// The value as the type that receives it: bytes become a stream, a missing value the type's default.
        /// </summary>
        public static object As(object value, Type type)
        {
            if (value is byte[] bytes && typeof(Stream).IsAssignableFrom(type))
            {
                return new MemoryStream(bytes);
            }

            return value ?? (type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null);
        }

        /// <summary>
        /// A sequence that is computed as it is read (an iterator) goes as the list of its items.
        /// </summary>
        private static object Materialize(object value)
        {
            var type = value?.GetType();
            if (type == null || type.IsVisible || !(value is System.Collections.IEnumerable))
            {
                return value;
            }

            var itemType = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerable<>))
                ?.GetGenericArguments()[0];
            return itemType == null ? value : Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(itemType), value);
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }
    }

    /// <summary>
    /// A data service's client: each call of its interface is posted to the service's controller on the server.
    /// </summary>
    public abstract class DataServiceClientBase
    {
        private readonly HttpClient _httpClient;
        private readonly ISerializer _serializer;
        private readonly string _service;

        /// <param name="service">The route of the service's controller, relative to the client's base address.</param>
        protected DataServiceClientBase(HttpClient httpClient, ISerializer serializer, string service)
        {
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            _service = service;
        }

        protected async Task<T> InvokeAsync<T>(string method, CancellationToken cancellationToken, params object[] arguments)
        {
            var content = new ByteArrayContent(DataServiceMessage.Write(_serializer, arguments));
            content.Headers.ContentType = new MediaTypeHeaderValue(_serializer.ContentType);
            using (var response = await _httpClient.PostAsync($"{_service}/{method}", content, cancellationToken).ConfigureAwait(false))
            {
                var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    throw new InvalidOperationException($"The data service call {_service}/{method} failed ({(int)response.StatusCode}): {Encoding.UTF8.GetString(body)}");
                }

                return (T)DataServiceMessage.As(DataServiceMessage.Read(_serializer, body).Single(), typeof(T));
            }
        }

        protected Task InvokeAsync(string method, CancellationToken cancellationToken, params object[] arguments) =>
            InvokeAsync<object>(method, cancellationToken, arguments);

        protected T Invoke<T>(string method, params object[] arguments) =>
            Task.Run(() => InvokeAsync<T>(method, CancellationToken.None, arguments)).GetAwaiter().GetResult();

        protected void Invoke(string method, params object[] arguments) => Invoke<object>(method, arguments);
    }

    /// <summary>
    /// A data service's controller: it takes the calls that the service's client posts and makes them on the service.
    /// A call goes to the service's method of that name whose parameters (but cancellation tokens) take the arguments.
    /// </summary>
    public abstract class DataServiceControllerBase<TService> : ApiController
    {
        protected DataServiceControllerBase(TService service, ISerializer serializer)
        {
            Service = service;
            Serializer = serializer;
        }

        protected TService Service { get; }

        protected ISerializer Serializer { get; }

        protected async Task<HttpResponseMessage> CallAsync(string method, CancellationToken cancellationToken)
        {
            var arguments = DataServiceMessage.Read(Serializer, await Request.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
            object result;
            try
            {
                result = await InvokeAsync(method, arguments, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                var error = exception is TargetInvocationException && exception.InnerException != null ? exception.InnerException : exception;
                return new HttpResponseMessage(HttpStatusCode.InternalServerError) { Content = new StringContent(error.Message) };
            }

            var content = new ByteArrayContent(DataServiceMessage.Write(Serializer, result));
            content.Headers.ContentType = new MediaTypeHeaderValue(Serializer.ContentType);
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = content };
        }

        /// <summary>
        /// Makes the call on the service; a controller may take some calls itself.
        /// </summary>
        protected virtual async Task<object> InvokeAsync(string method, object[] arguments, CancellationToken cancellationToken)
        {
            var candidates = typeof(TService).GetMethods()
                .Concat(typeof(TService).GetInterfaces().SelectMany(i => i.GetMethods()))
                .Where(m => m.Name == method)
                .Select(m => new { Method = m, Parameters = m.GetParameters().Where(p => p.ParameterType != typeof(CancellationToken)).ToArray() })
                .Where(c => c.Parameters.Length == arguments.Length
                    && c.Parameters.Zip(arguments, (p, a) => a == null || a is byte[] && typeof(Stream).IsAssignableFrom(p.ParameterType) || p.ParameterType.IsInstanceOfType(a)).All(ok => ok))
                .ToList();
            if (candidates.Count == 0)
            {
                throw new MissingMethodException(typeof(TService).Name, method);
            }

            var call = candidates[0];
            var remaining = ((System.Collections.Generic.IEnumerable<object>)arguments).GetEnumerator();
            var values = call.Method.GetParameters()
                .Select(p => p.ParameterType == typeof(CancellationToken) ? cancellationToken : (remaining.MoveNext() ? DataServiceMessage.As(remaining.Current, p.ParameterType) : null))
                .ToArray();
            var returned = call.Method.Invoke(Service, values);
            if (returned is Task task)
            {
                await task.ConfigureAwait(false);
                returned = task.GetType().IsGenericType ? task.GetType().GetProperty(nameof(Task<object>.Result)).GetValue(task) : null;
                if (returned != null && returned.GetType().FullName == "System.Threading.Tasks.VoidTaskResult")
                {
                    returned = null;
                }
            }

            return returned;
        }
    }
}
