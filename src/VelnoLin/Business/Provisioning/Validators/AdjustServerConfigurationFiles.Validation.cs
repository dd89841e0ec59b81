/*
 * Checks an IAdjustServerConfigurationFiles request field by field: text fields must be non-blank,
 * the media shares and current version must be present, both shares must be valid, and the
 * RabbitMQ port must pass the TCP port check.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class AdjustServerConfigurationFilesValidation
    {
        public static void Assert(this IAdjustServerConfigurationFiles request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.InstallLocation, () => request.InstallLocation);
            Assertion.NotNull(request.MediaShare, () => request.MediaShare);
            Assertion.NotNull(request.SecureMediaShare, () => request.SecureMediaShare);
            // Follows the null checks, so IsValid is read only on shares already asserted to be
            // present.
            Assertion.IsTrue(request.MediaShare.IsValid);
            Assertion.IsTrue(request.SecureMediaShare.IsValid);
            Assertion.NotNull(request.CurrentS4Version, () => request.CurrentS4Version);
            Assertion.NotNullOrWhiteSpace(request.RabbitMqServerName, () => request.RabbitMqServerName);
            var message = string.Empty;
            // Arguments are evaluated left to right, so message already holds the text that
            // ValidateTcpPort wrote out.
            Assertion.IsTrue(TcpPortValidation.ValidateTcpPort(request.RabbitMqServicePort, out message), message);
        }
    }
}
