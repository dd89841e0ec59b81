using System;
using System.Configuration;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Services.Notifications.Configuration;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// The method <see cref="OpenExeConfiguration"/> should be obsolete since the appropriate
    /// configuration is maintained in the <b>prerequisites configuration</b>. Hence, we do not have to do anything in the
    /// client host executable configuration.
    /// </summary>
    [Obsolete("This operation is done in Prerequisites configuration!")]
    public abstract class RabbitMqClientConfigurationOperations
    {
        /// <summary>
        /// Writes the client id and server name into the executable's notificationConfiguration
        /// section and saves the file.
        /// </summary>
        public static void OpenExeConfiguration(IRabbitMQClientConfiguration request, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(request.ExePath);

            var notificationConfig = config.GetSection("notificationConfiguration") as NotificationConfigurationSection;
            // An executable without the section is left unchanged and nothing is saved.
            if (notificationConfig != null)
            {
                // The client id is derived from the machine name, e.g. machine "WS01" gives
                // "Cli_WS01", so each machine gets its own id.
                notificationConfig.ClientId.Value = "Cli_" + Environment.MachineName;

                notificationConfig.ServerName.Value = request.ServerName;

                config.Save();
            }
        }
    }
}
