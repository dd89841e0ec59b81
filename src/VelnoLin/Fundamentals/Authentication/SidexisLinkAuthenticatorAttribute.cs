namespace VelnoLin.Fundamentals.Authentication
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Security.Principal;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web.Http;
    using System.Web.Http.Filters;
    using System.Web.Http.Results;
    using VelnoLin.Business.UserManagement.Contracts;
    using VelnoLin.Fundamentals.Cryptography;

    /// <summary>
    /// HTTP Basic authentication of the clients that link to the app services: the user name is
    /// the id (key or GUID) of an active user, the password that user's password, checked against
    /// the salted hash stored for the user (see <see cref="PasswordHasher"/>). A request without
    /// valid credentials is answered 401 with a Basic challenge for the realm given here; a valid
    /// one runs as that user.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class SidexisLinkAuthenticatorAttribute : Attribute, IAuthenticationFilter
    {
        private const string BasicScheme = "Basic";

        public SidexisLinkAuthenticatorAttribute()
            : this("SidexisLink")
        {
        }

        public SidexisLinkAuthenticatorAttribute(string realm)
        {
            Realm = realm;
        }

        public string Realm { get; }

        public bool AllowMultiple => false;

        public Task AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
        {
            var request = context.Request;
            var userManager = (IUserManager)request.GetDependencyScope()?.GetService(typeof(IUserManager));
            var user = userManager == null ? null : FindUser(userManager, request.Headers.Authorization);

            if (user == null)
                context.ErrorResult = new UnauthorizedResult(new[] { Challenge() }, request);
            else
                context.Principal = new GenericPrincipal(new GenericIdentity(user.Guid.ToString("D"), BasicScheme),
                    user.Roles.Select(role => role.ToString()).ToArray());

            return Task.FromResult(0);
        }

        public Task ChallengeAsync(HttpAuthenticationChallengeContext context, CancellationToken cancellationToken)
        {
            context.Result = new ChallengeOnUnauthorizedResult(Challenge(), context.Result);
            return Task.FromResult(0);
        }

        private AuthenticationHeaderValue Challenge() => new AuthenticationHeaderValue(BasicScheme, $"realm=\"{Realm}\"");

        private static IUserModel FindUser(IUserManager userManager, AuthenticationHeaderValue authorization)
        {
            if (authorization == null || !string.Equals(authorization.Scheme, BasicScheme, StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(authorization.Parameter))
                return null;

            string credentials;
            try
            {
                credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Parameter));
            }
            catch (FormatException)
            {
                return null;
            }

            var separator = credentials.IndexOf(':');
            if (separator <= 0)
                return null;

            var userId = credentials.Substring(0, separator);
            var password = credentials.Substring(separator + 1);

            IUserModel user = null;
            if (int.TryParse(userId, out var key))
                user = userManager.GetUserModel(key);
            else if (Guid.TryParse(userId, out var guid))
                user = userManager.GetUserModel(guid);

            return user != null && user.IsActive && PasswordHasher.VerifySaltedHashString(password, user.Password) ? user : null;
        }

        /// <summary>
        /// Adds the challenge to a 401 answer of the action or of another filter.
        /// </summary>
        private sealed class ChallengeOnUnauthorizedResult : IHttpActionResult
        {
            private readonly AuthenticationHeaderValue _challenge;
            private readonly IHttpActionResult _innerResult;

            public ChallengeOnUnauthorizedResult(AuthenticationHeaderValue challenge, IHttpActionResult innerResult)
            {
                _challenge = challenge;
                _innerResult = innerResult;
            }

            public async Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
            {
                var response = await _innerResult.ExecuteAsync(cancellationToken).ConfigureAwait(false);
                if (response.StatusCode == HttpStatusCode.Unauthorized && response.Headers.WwwAuthenticate.All(header => header.Scheme != _challenge.Scheme))
                    response.Headers.WwwAuthenticate.Add(_challenge);
                return response;
            }
        }
    }
}
