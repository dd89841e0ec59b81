namespace Evvovik.Api.Planning.V3.Configuration
{
    using VelnoLin.Infrastructure.Core.Assertions;

    /// <summary>
    ///     This class allows to configure the visual appearance of a planning API phase
    /// </summary>
    public sealed class PhaseConfiguration
    {
        /// <summary>
        ///     Constructor for the phase configuration class.
        /// </summary>
        public PhaseConfiguration(string phaseDisplayName, string phaseIconResourceKey)
        {
            // The display name and icon key must be non-blank; the phase key cannot be set by
            // callers.
            Assertion.NotNullOrWhiteSpace(phaseDisplayName, () => phaseDisplayName);
            Assertion.NotNullOrWhiteSpace(phaseIconResourceKey, () => phaseIconResourceKey);
            // Every API phase gets this same fixed key no matter which arguments are passed.
            PhaseKey = "Plan&Treat";
            PhaseDisplayName = phaseDisplayName;
            PhaseIconResourceKey = phaseIconResourceKey;
        }

        internal string PhaseKey { get; private set; }
        internal string PhaseDisplayName { get; private set; }
        internal string PhaseIconResourceKey { get; private set; }
    }
}
