/*
 * Provisions a local RabbitMQ Windows service for TLS client logins. ConfigureRabbitMqServer runs
 * the steps in a fixed order: validate the request, ensure ERLANG_HOME, copy the Erlang cookie,
 * and enable the management plugin through rabbitmq-plugins.bat. It then uses the management HTTP
 * API to create a virtual host, an administrator and a certificate user, writes the advanced
 * config file, enables the SSL auth mechanism plugin and restarts the service. The static logger
 * is set by ConfigureRabbitMqServer and read by Setup and TryGetAccessToManagementApi, so they
 * depend on that call having run first. The sbin path is fixed by the static constructor, and
 * whether that folder exists also decides which management client type is built.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.RabbitMq;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.Processes;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Holds only static members, so every caller shares the logger field and the paths computed by
    /// the static constructor.
    /// </summary>
    public abstract class RabbitMQServerConfigurationOperations
    {        
        /// <summary>
        /// Full path to the sbin folder of one fixed server install, set once by the static
        /// constructor; GetSBinPath and GetManagementClient both test whether it exists.
        /// </summary>
        private static readonly string _sbin_3_9_13;
        /// <summary>
        /// Recomputed on each read, so it throws InvalidOperationException through GetSBinPath
        /// whenever the sbin folder is missing.
        /// </summary>
        private static string RabbitmqPlugins => Path.Combine(GetSBinPath(), "rabbitmq-plugins.bat");
        
        /// <summary>
        /// Written as the first line of the advanced config file; the leading %% makes it an Erlang
        /// comment.
        /// </summary>
        public static readonly string AdvancedConfigHeader;
        /// <summary>
        /// Assigned by ConfigureRabbitMqServer before any logging happens; the other methods only
        /// read it.
        /// </summary>
        private static ILogger _logger;

        /// <summary>
        /// Configures the Rabbit MQ server.
        /// </summary>
        public static void ConfigureRabbitMqServer(
            IRabbitMqServerConfiguration request, CancellationToken cancellationToken, ILogger logger)
        {
            // Validation runs before any environment variable, file or service is touched.
            RabbitMQServerConfigurationValidation.Assert(request);

            _logger = logger;
            
            cancellationToken.ThrowIfCancellationRequested();

            // An existing non-empty ERLANG_HOME is kept even if it differs from
            // ErlangHomeDirectory; the value set below is for this process only.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ERLANG_HOME")))
            {
                if (!Directory.Exists(request.ErlangHomeDirectory))
                {
                    throw new ProvisioningException(
                        "ERLANG_HOME not set because Erlang is not installed.");
                }

                Environment.SetEnvironmentVariable("ERLANG_HOME", request.ErlangHomeDirectory);
            }

            // Throws ProvisioningException when the system profile has no cookie, stopping before
            // any plugin is enabled.
            CopyErlangCookie();

            cancellationToken.ThrowIfCancellationRequested();
            _logger.Info("[EnableManagementPlugin] Start");
            
            EnableManagementPlugin();

            _logger.Info("[EnableManagementPlugin] Done");

            _logger.Info("[Setup] Start");
            // Setup reports failure as a non-empty message rather than by throwing; its task is
            // waited on synchronously here.
            var setupError = Setup(request, cancellationToken).Result;
            _logger.Info("[Setup] Done");

            if (!string.IsNullOrWhiteSpace(setupError))
            {
                throw new ProvisioningException(setupError);
            }

            cancellationToken.ThrowIfCancellationRequested();
            // The file is written after Setup, and the server reads it when it starts, so it takes
            // effect with the restart at the end.
            WriteAdvancedConfigFile(request);

            EnableAuthMechanism();

            cancellationToken.ThrowIfCancellationRequested();
            RestartRabbitMq(request.ServiceRestartTimeOutInSeconds, cancellationToken);
        }

        /// <summary>
        /// Copies the Erlang Cookie to the root of the user directories
        /// </summary>
        private static void CopyErlangCookie()
        {
            // Sysnative lets a 32-bit process on 64-bit Windows reach the real System32, where the
            // system profile's Erlang cookie lives.
            var potentialCookiePath =
                Path.Combine(Environment.ExpandEnvironmentVariables(@"%windir%\Sysnative\"),
                    "config", "systemprofile", ".erlang.cookie");

            var userProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

            if (!File.Exists(potentialCookiePath))
            {
                throw new ProvisioningException(
                    $"Cookie not found at {potentialCookiePath}");
            }
            
            var targetPath = Path.Combine(userProfilePath, @".erlang.cookie");

            if (File.Exists(targetPath))
            {
                // File.Copy with overwrite fails on a read-only target, so the read-only flag is
                // cleared first and the other attributes are kept.
                var attributes = File.GetAttributes(targetPath) & ~FileAttributes.ReadOnly;
                File.SetAttributes(targetPath, attributes);
            }

            File.Copy(potentialCookiePath, targetPath, true);
        }

        /// <summary>
        /// Enables the authentication mechanism for ssl.
        /// </summary>
        /// <exception cref="ProvisioningException"></exception>
        private static void EnableAuthMechanism()
        {
            // Any non-blank text that ProcessHandler returns in result is treated as failure,
            // whatever the process exit state.
            ProcessHandler.StartProcessAndWait(
                RabbitmqPlugins, 
                "enable rabbitmq_auth_mechanism_ssl",
                GetSBinPath(), 
                ProcessHandler.Options.ReadErrors,
                out var result);
            
            if (!string.IsNullOrWhiteSpace(result))
            {
                throw new ProvisioningException("Could not enable auth mechanism ssl. " + result);
            }
        }

        /// <summary>
        /// Enables the management plugin.
        /// </summary>
        /// <exception cref="ProvisioningException"></exception>
        private static void EnableManagementPlugin()
        {
            ProcessHandler.StartProcessAndWait(
                RabbitmqPlugins, 
                "enable rabbitmq_management",
                GetSBinPath(), 
                ProcessHandler.Options.ReadErrors,
                out var result);
            
            if (!string.IsNullOrWhiteSpace(result))
            {
                throw new ProvisioningException("Could not enable management plugins. " + result);
            }
        }

        /// <summary>
        /// Restarts the rabbit mq.
        /// </summary>
        /// <exception cref="ProvisioningException"></exception>
        private static void RestartRabbitMq(int restartTimeoutInSeconds, CancellationToken cancellationToken)
        {
            // The restart timeout and token are passed straight through, and any non-blank result
            // text becomes a ProvisioningException.
            ServiceHandler.RestartService("RabbitMQ", restartTimeoutInSeconds, cancellationToken, out var result);

            if (!string.IsNullOrWhiteSpace(result))
            {
                throw new ProvisioningException("Could not restart RabbitMQ Server. " + result);
            }
        }

        private static async Task<bool> TryGetAccessToManagementApi(
            IRabbitMqManagementClient initial)
        {
            // Allows up to 15 calls, 10 seconds apart, so one round can wait 15 × 10 = 150
            // seconds, counting the delay after the last failure.
            var maxAttempts = 15;
            var delayInSeconds = 10;

            for (var i = 0; i < maxAttempts; i++)
            {
                try
                {
                    // Listing vhosts serves only as a probe; any exception counts as a failed
                    // attempt, and attempts are logged as numbers 0 to 14.
                    _ = await initial.GetVhostsAsync().ConfigureAwait(false);
                
                    _logger.Info($"[TryGetAccessToManagementApi] Attempt '{i}' succeeded =>");
                    return true;
                }
                catch
                {
                    _logger.Warn($"[TryGetAccessToManagementApi] Attempt '{i}' failed");
                }

                await Task.Delay(TimeSpan.FromSeconds(delayInSeconds)).ConfigureAwait(false);
            }
                
            _logger.Error("[TryGetAccessToManagementApi] All attempts failed =>");
            return false;
        }
        
        internal static async Task<string> Setup(
            IRabbitMqServerConfiguration request, CancellationToken cancellationToken)
        {
            // Uses the built-in guest account on localhost, because the custom users do not exist
            // yet.
            var managementApiClient = GetManagementClient(
                "http://localhost", "guest", "guest");

            // On failure the service is restarted once and a second round is tried, so the total
            // wait can reach about 300 seconds plus the restart.
            if (!await TryGetAccessToManagementApi(managementApiClient).ConfigureAwait(false))
            {
                _logger.Info("[Setup] Restart Rabbit MQ");
                RestartRabbitMq(request.ServiceRestartTimeOutInSeconds, cancellationToken);

                if (!await TryGetAccessToManagementApi(managementApiClient).ConfigureAwait(false))
                {
                    return "Could not get access to Rabbit MQ management api.";
                }
            }

            var vhost = await managementApiClient
                .CreateVhostAsync(request.VirtualHost)
                .ConfigureAwait(false);

            // The request password is passed with hashed: false, and the administrator and
            // management tags give this user full management rights.
            var includeAdministrator = new UserInfo(
                request.User, request.Password, hashed: false);
            includeAdministrator.AddTag("administrator");
            includeAdministrator.AddTag("management");

            var administrator = await managementApiClient.CreateUserAsync(
                    includeAdministrator)
                .ConfigureAwait(false);

            // Grants the administrator permissions on the new virtual host only.
            await managementApiClient
                .CreatePermissionAsync(new PermissionInfo(administrator, vhost))
                .ConfigureAwait(false);

            // With ssl_cert_login_from left commented out in the advanced config, EXTERNAL logins
            // map a client certificate to its full subject distinguished name, so the user name is
            // written in that form.
            var certificateUserName = @"CN=ImagingSuite[RabbitMQClient],O=ExampleVendor,OU=R&D,L=Sampletown,ST=Sampleland,C=DE";

            // The certificate user logs in with its client certificate, so its password is
            // random and not kept anywhere.
            var certificateUserPasswordBytes = new byte[32];
            // 32 random bytes become a 44-character Base64 password, because 32 bytes make 11
            // groups of 4 characters.
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(certificateUserPasswordBytes);
            }

            var certificateUser = await managementApiClient.CreateUserAsync(new UserInfo(
                    certificateUserName, Convert.ToBase64String(certificateUserPasswordBytes), hashed: false))
                .ConfigureAwait(false);

            await managementApiClient
                .CreatePermissionAsync(new PermissionInfo(certificateUser, vhost))
                .ConfigureAwait(false);

            // Connects again by server host name with the new administrator's credentials, which
            // confirms that login works before the vhost check.
            using (var administratorClient = GetManagementClient(
                       "http://" + request.ServerHostName, administrator.Name, request.Password))
            {
                var alive = await administratorClient
                    .IsAliveAsync(vhost).ConfigureAwait(false);

                if (!alive)
                {
                    return "Virtual Host " + request.VirtualHost + " is not alive.";
                }
            }

            // An empty string signals success; the caller treats only non-blank text as an error.
            return string.Empty;
        }

        private static void WriteAdvancedConfigFile(object request)
        {
            // A request that is not an IRabbitMqServerConfiguration fails with
            // InvalidCastException here, outside the try, so it is not wrapped.
            var advancedConfigFilename =
                ((IRabbitMqServerConfiguration)request).AdvancedConfigFileFullName;

            // Backslashes become forward slashes, so C:\certs\ca.pem is written as C:/certs/ca.pem
            // and no backslash escapes appear inside the Erlang strings.
            var caCertPath =
                ((IRabbitMqServerConfiguration)request).CaCertificateFileFullName
                    .Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            var serverCertPath =
                ((IRabbitMqServerConfiguration)request).ServerCertificateFileFullName
                    .Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            var serverKeyPath =
                ((IRabbitMqServerConfiguration)request).ServerKeyFileFullName
                    .Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                
            try
            {
                // Builds one Erlang term: an SSL listener on ServicePort, required peer
                // certificates with chain depth 2, and EXTERNAL among the mechanisms. The %% lines
                // are comments, and the final period ends the term.
                var content = new StringBuilder(13)
                    .AppendLine(AdvancedConfigHeader)
                    .AppendLine("[{rabbit, [")
                    .Append("  {ssl_listeners, [")
                    .Append(((IRabbitMqServerConfiguration)request).ServicePort)
                    .AppendLine("]},")
                    .AppendLine("  {ssl_options, [{cacertfile, \"" + caCertPath + "\"},")
                    .AppendLine("  {certfile, \"" + serverCertPath + "\"},")
                    .AppendLine("  {keyfile, \"" + serverKeyPath + "\"},")
                    .AppendLine("  {verify, verify_peer},")
                    .AppendLine("  {fail_if_no_peer_cert, true},")
                    .AppendLine("  {depth, 2}]},")
                    .AppendLine("  {auth_mechanisms, ['PLAIN', 'AMQPLAIN', 'EXTERNAL']}")
                    .AppendLine("  %% {ssl_cert_login_from, common_name},")
                    .AppendLine("  %% {loopback_users, []}")
                    .AppendLine("]}].")
                    .ToString();

                // CreateText replaces any existing file, and the using declaration closes it at
                // the end of the try block.
                using var file = File.CreateText(advancedConfigFilename);
                file.Write(content);
            }
            catch (Exception e)
            {
                // Any failure, including IO or access errors, is reported with only the file name
                // and the inner message.
                throw new ProvisioningException(
                    "Could not write " + advancedConfigFilename + ". " +
                    e.Message);
            }
        }

        private static string GetSBinPath()
        {
            // Only this one install folder is checked; when it is absent the error is
            // InvalidOperationException, not ProvisioningException.
            if (Directory.Exists(_sbin_3_9_13))
            {
                return _sbin_3_9_13;
            }

            throw new InvalidOperationException("I could not find the RabbitMQ sbin directory.");
        }
        
        static RabbitMQServerConfigurationOperations()
        {
            // ProgramW6432 gives the 64-bit Program Files folder even when read from a 32-bit
            // process.
            var programw6432Path = Environment.GetEnvironmentVariable("ProgramW6432"); // C:\Program Files

            // An exception here surfaces as TypeInitializationException on first use of the class,
            // and the type stays unusable for the life of the process.
            if (programw6432Path == null) { throw new ArgumentNullException("Environment variable [ProgramW6432] was not found!"); }

            _sbin_3_9_13 = Path.Combine(
                programw6432Path,
                "RabbitMQ Server",
                "rabbitmq_server-3.9.13",
                "sbin"
            );


            AdvancedConfigHeader = "%%ImagingSuite RabbitMQ Configuration";
        }
        
        
        private static IRabbitMqManagementClient GetManagementClient(
            string hostUrl, string userName, string password)
        {
            // If the fixed sbin folder exists, the default client type is built; otherwise the V38
            // client is built with the same arguments.
            return Directory.Exists(_sbin_3_9_13)
                ? (IRabbitMqManagementClient) new RabbitMqManagementClient(hostUrl, userName, password)
                : new RabbitMqManagementClientV38(hostUrl, userName, password);
        }
    }
}
