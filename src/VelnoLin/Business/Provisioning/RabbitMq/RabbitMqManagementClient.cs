using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace VelnoLin.Business.Provisioning.RabbitMq
{
    /// <summary>
    /// Client of the RabbitMQ management HTTP API (version 3.9 and later; <see cref="RabbitMqManagementClientV38"/>
    /// reads the users of 3.8), authenticated with the given user.
    /// </summary>
    public class RabbitMqManagementClient : IRabbitMqManagementClient
    {
        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() },
            NullValueHandling = NullValueHandling.Ignore
        };

        private readonly HttpClient _httpClient;

        public RabbitMqManagementClient(string hostUrl, string userName, string password, int portNumber = 15672, TimeSpan? timeout = default)
        {
            Ensure.ArgumentNotNull(hostUrl, nameof(hostUrl));
            _httpClient = new HttpClient { BaseAddress = new Uri($"{hostUrl.TrimEnd('/')}:{portNumber}/api/") };
            if (timeout.HasValue)
            {
                _httpClient.Timeout = timeout.Value;
            }

            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password)));
        }

        public virtual Task<User> GetUserAsync(string userName, CancellationToken cancellationToken = default)
        {
            Ensure.ArgumentNotNull(userName, nameof(userName));
            return GetAsync<User>("users/" + Escape(userName), cancellationToken);
        }

        public virtual async Task<IReadOnlyList<User>> GetUsersAsync(CancellationToken cancellationToken = default)
        {
            return await GetAsync<List<User>>("users", cancellationToken).ConfigureAwait(false);
        }

        public async Task<Vhost> CreateVhostAsync(string vhostName, CancellationToken cancellationToken = default)
        {
            Ensure.ArgumentNotNull(vhostName, nameof(vhostName));
            await SendAsync(HttpMethod.Put, "vhosts/" + Escape(vhostName), new { }, cancellationToken).ConfigureAwait(false);
            return await GetVhostAsync(vhostName, cancellationToken).ConfigureAwait(false);
        }

        public Task<Vhost> GetVhostAsync(string vhostName, CancellationToken cancellationToken = default)
        {
            Ensure.ArgumentNotNull(vhostName, nameof(vhostName));
            return GetAsync<Vhost>("vhosts/" + Escape(vhostName), cancellationToken);
        }

        public async Task<IReadOnlyList<Vhost>> GetVhostsAsync(CancellationToken cancellationToken = default)
        {
            return await GetAsync<List<Vhost>>("vhosts", cancellationToken).ConfigureAwait(false);
        }

        public async Task<User> CreateUserAsync(UserInfo userInfo, CancellationToken cancellationToken = default)
        {
            Ensure.ArgumentNotNull(userInfo, nameof(userInfo));
            await SendAsync(HttpMethod.Put, "users/" + Escape(userInfo.Name), userInfo.ToBody(), cancellationToken).ConfigureAwait(false);
            return await GetUserAsync(userInfo.Name, cancellationToken).ConfigureAwait(false);
        }

        public Task CreatePermissionAsync(PermissionInfo permissionInfo, CancellationToken cancellationToken = default)
        {
            Ensure.ArgumentNotNull(permissionInfo, nameof(permissionInfo));
            return SendAsync(HttpMethod.Put, $"permissions/{Escape(permissionInfo.Vhost.Name)}/{Escape(permissionInfo.User.Name)}",
                new { configure = permissionInfo.Configure, write = permissionInfo.Write, read = permissionInfo.Read }, cancellationToken);
        }

        public async Task<bool> IsAliveAsync(Vhost vhost, CancellationToken cancellationToken = default)
        {
            Ensure.ArgumentNotNull(vhost, nameof(vhost));
            var result = await GetAsync<Dictionary<string, string>>("aliveness-test/" + Escape(vhost.Name), cancellationToken).ConfigureAwait(false);
            return result != null && result.TryGetValue("status", out var status) && status == "ok";
        }

        public Task DeleteVhostAsync(string virtualHostName, CancellationToken cancellationToken = default)
        {
            Ensure.ArgumentNotNull(virtualHostName, nameof(virtualHostName));
            return SendAsync(HttpMethod.Delete, "vhosts/" + Escape(virtualHostName), null, cancellationToken);
        }

        public Task DeleteUserAsync(string userName, CancellationToken cancellationToken = default)
        {
            Ensure.ArgumentNotNull(userName, nameof(userName));
            return SendAsync(HttpMethod.Delete, "users/" + Escape(userName), null, cancellationToken);
        }

        /// <summary>
        /// Reads the JSON answer of a GET on the given path below /api/; an error status throws.
        /// </summary>
        protected async Task<T> GetAsync<T>(string path, CancellationToken cancellationToken)
        {
            using (var response = await _httpClient.GetAsync(path, cancellationToken).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return JsonConvert.DeserializeObject<T>(content, SerializerSettings);
            }
        }

        private async Task SendAsync(HttpMethod method, string path, object body, CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(method, path))
            {
                if (body != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(body, SerializerSettings), Encoding.UTF8, "application/json");
                }

                using (var response = await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                }
            }
        }

        private static string Escape(string name) => Uri.EscapeDataString(name);

        public void Dispose()
        {
            _httpClient.Dispose();
        }
    }
}
