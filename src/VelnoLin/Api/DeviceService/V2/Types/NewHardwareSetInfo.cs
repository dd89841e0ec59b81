using System;

namespace VelnoLin.Api.DeviceService.V2.Types
{
    /// <summary>
    /// Information about a new hardware set.
    /// </summary>
    public class NewHardwareSetInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NewHardwareSetInfo"/> class.
        /// </summary>
        public NewHardwareSetInfo()
        {
        }

        /// <summary>
        /// Gets or sets the name of the hardware set.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the guid of the device the hardware set belongs to.
        /// </summary>
        public Guid Device { get; set; }
    }
}
