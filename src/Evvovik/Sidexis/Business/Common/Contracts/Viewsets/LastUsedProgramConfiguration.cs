using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Sidexis.Business.Common.Contracts.Viewsets
{
    /// <summary>
    /// Used to store the last used <see cref="IProgram"/> in the <see cref="IViewset"/> store.
    /// </summary>
    public class LastUsedProgramConfiguration : IVersionableConfiguration
    {
        /// <summary>
        /// Gets or sets the name of the logical name of the media descriptor.
        /// </summary>
        /// <value>
        /// The name of the medai descriptor.
        /// </value>
        public string MediaDescriptorLogicalName { get; set; }

        #region Implementation of IVersionableConfiguration

        /// <summary>
        /// Gets the type identifier.
        /// </summary>
        /// <value>
        /// The type identifier.
        /// </value>
        public string TypeIdentifier
        {
            // Fixed key for this stored configuration; changing it would leave saved values
            // unread.
            get { return "LastUsedProgramConfiguration"; }
        }

        #endregion
    }
}
