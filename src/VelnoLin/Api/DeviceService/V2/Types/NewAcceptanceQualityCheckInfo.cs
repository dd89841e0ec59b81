using System;

namespace VelnoLin.Api.DeviceService.V2.Types
{
    /// <summary>
    /// Information about a new acceptance and quality check.
    /// </summary>
    public class NewAcceptanceQualityCheckInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NewAcceptanceQualityCheckInfo"/> class.
        /// </summary>
        public NewAcceptanceQualityCheckInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NewAcceptanceQualityCheckInfo"/> class.
        /// </summary>
        /// <param name="description">The description of the check.</param>
        /// <param name="hardwareSet">The guid of the hardware set that the check was made against.</param>
        public NewAcceptanceQualityCheckInfo(string description, Guid hardwareSet)
        {
            // The hardware set is referenced only by its guid, not by an object, so nothing here
            // confirms that the set exists. The parameterless constructor leaves HardwareSet as
            // Guid.Empty, which a consumer has to treat as unset.
            Description = description;
            HardwareSet = hardwareSet;
        }

        /// <summary>
        /// Gets or sets a description of the check.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the guid of the hardware set that the check is associated with.
        /// </summary>
        public Guid HardwareSet { get; set; }
    }
}
