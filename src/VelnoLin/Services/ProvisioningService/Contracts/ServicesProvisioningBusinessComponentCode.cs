namespace VelnoLin.Services.ProvisioningService.Contracts
{
    /// <summary>
    ///     Defines a service provisioning business component code.
    /// </summary>
    public static class ServicesProvisioningBusinessComponentCode
    {
        /// <summary>
        /// Defines the code of the environment verifier error code.
        /// </summary>
        public const int EnvironmentVerifier = -200;
    }
}
