namespace VelnoLin.Business.Provisioning.Validators
{
    /// <summary>
    /// This Validation Defines rules pertaining to parsing of TCP ENdpoint information
    /// </summary>
    public abstract class TcpPortValidation
    {
        /// <summary>
        /// Validate a TCP port
        /// </summary>
        /// <param name="tcpPort">TCP port to be validated</param>
        /// <param name="validationMessage">message detailing validation issue or empty if valid</param>
        /// <returns>true=> valid, false=> invalid</returns>
        public static bool ValidateTcpPort(int tcpPort, out string validationMessage)
        {
            // Port 0 and anything above 65535 fall outside the 16-bit TCP range; 1 and 65535
            // themselves are accepted.
            if (tcpPort < 1 || tcpPort > 65535)
            {
                validationMessage = $"The tcp port '{tcpPort}' must be within the limit between 1 and 65535";
                return false;
            }

            // On success the message is set to empty rather than left null, so callers can use it
            // without a null check.
            validationMessage = string.Empty;
            return true;
        }
    }
}
