/*
 * Reads RabbitMQ users over the management HTTP API through the base client's GetAsync and maps
 * each returned UserV38 record onto the shared User model. Both the list and single-user calls
 * pass their results through ToUser, which turns the comma-separated tag string into a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.Provisioning.RabbitMq
{
    /// <summary>
    ///  v3.8 RabbitMQ management HTTP API client
    /// </summary>
    public class RabbitMqManagementClientV38 : RabbitMqManagementClient
    {
        /// <inheritdoc />
        public RabbitMqManagementClientV38(string hostUrl, string userName, string password, int portNumber = 15672, TimeSpan? timeout = default) : base(hostUrl, userName, password, portNumber, timeout)
        {
        }

        /// <inheritdoc />
        public override async Task<IReadOnlyList<User>> GetUsersAsync(CancellationToken cancellationToken = default)
        {
            // The "users" endpoint yields every user in one response, and each record is mapped
            // through ToUser.
            var users = await GetAsync<IReadOnlyList<UserV38>>("users", cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            return users.Select(ToUser).ToList();
        }

        /// <inheritdoc />
        public override async Task<User> GetUserAsync(string userName, CancellationToken cancellationToken = default)
        {
            Ensure.ArgumentNotNull(userName, nameof(userName));

            // The request path is "users/" followed by the name, so "guest" requests
            // "users/guest".
            var userV38 = await GetAsync<UserV38>("users/" + userName, cancellationToken);
            return ToUser(userV38);
        }

        private static User ToUser(UserV38 userV38)
        {
            var user = new User { Name = userV38.Name, PasswordHash = userV38.PasswordHash };

            // "administrator,monitoring" splits into two tags, while a null or empty string gives
            // an empty list, so mapped users never carry null Tags.
            if (!string.IsNullOrEmpty(userV38.Tags))
                user.Tags = new List<string>(userV38.Tags.Split(','));
            else
                user.Tags = new List<string>();

            return user;
        }
    }
}
