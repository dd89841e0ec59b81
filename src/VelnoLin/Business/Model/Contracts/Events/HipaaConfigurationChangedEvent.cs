using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// Is sent when the <see cref="HipaaConfiguration"/>s changed.
    /// </summary>
    public class HipaaConfigurationChangedEvent : FenterixEvent<HipaaConfigurationChangedEventArgs>
    {
    }

    /// <summary>
    /// Provides information about <see cref="HipaaConfiguration"/> changes.
    /// </summary>
    public class HipaaConfigurationChangedEventArgs
    {
        /// <summary>
        /// Gets the new hipaa configuration.
        /// </summary>
        public HipaaConfiguration NewConfiguration { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HipaaConfigurationChangedEventArgs"/> class.
        /// </summary>
        /// <param name="newConfiguration">The new <see cref="HipaaConfiguration"/>.</param>
        public HipaaConfigurationChangedEventArgs(HipaaConfiguration newConfiguration)
        {
            // Stored as given; null is not rejected.
            NewConfiguration = newConfiguration;
        }
    }
}
