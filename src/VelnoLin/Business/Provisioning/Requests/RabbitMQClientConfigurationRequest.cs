/*
 * Immutable request holding an executable path and a server name for RabbitMQ client
 * configuration, both fixed by the constructor. Its log text comes from the extension overload
 * that the cast in ToLogMessageInternal selects.
 */
namespace VelnoLin.Business.Provisioning.Requests
{
    using System.Windows.Markup;

    using VelnoLin.Business.Provisioning.Contracts;
    using VelnoLin.Business.Provisioning.Extensions;
    using VelnoLin.Services.Core;
    using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

    /// <summary>
    /// ExePath and ServerName are given by the caller that builds this request.
    /// </summary>
    public class RabbitMQClientConfigurationRequest : IActionRequest, IRabbitMQClientConfiguration
    {
        /// <summary>
        /// Neither value is checked for null or empty. Both are stored as given.
        /// </summary>
        public RabbitMQClientConfigurationRequest(string exePath, string serverName)
        {
            ExePath = exePath;
            ServerName = serverName;
        }

        public string ExePath { get; }

        public string ServerName { get; }

        public string ToLogMessageInternal()
        {
            return LogMessageExtensions.ToLogMessageInternal((IRabbitMQClientConfiguration)this);
        }
    }
}
