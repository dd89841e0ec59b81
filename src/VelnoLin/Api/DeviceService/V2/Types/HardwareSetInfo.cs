using System;
using System.Collections.Generic;

namespace VelnoLin.Api.DeviceService.V2.Types
{
    /// <summary>
    /// Information about a hardware set.
    /// </summary>
    public sealed class HardwareSetInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareSetInfo"/> class.
        /// </summary>
        public HardwareSetInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareSetInfo"/> class.
        /// </summary>
        /// <param name="guid">The guid of the hardware set.</param>
        /// <param name="name">The name of the hardware set.</param>
        /// <param name="isDeleted">Whether or not the hardware set is deleted.</param>
        /// <param name="device">The device the hardware set belongs to.</param>
        /// <param name="hardwareComponents">The hardware components that make up this hardware set.</param>
        /// <param name="qualityChecks">The acceptance and quality checks made against this hardware set.</param>
        public HardwareSetInfo(Guid guid, string name, bool isDeleted, DeviceInfo device, IEnumerable<HardwareComponentInfo> hardwareComponents, IEnumerable<AcceptanceQualityCheckInfo> qualityChecks)
        {
            // Values are stored without checks, and the parameterless constructor leaves Guid as
            // Guid.Empty. Since a set references its device and its components, and a component
            // lists its sets, the object graph can contain cycles.
            Guid = guid;
            Name = name;
            IsDeleted = isDeleted;
            // Device is a full DeviceInfo whose HardwareSets may include this same set. Walking
            // from the set to the device and back therefore repeats indefinitely unless one of the
            // references is null.
            Device = device;
            HardwareComponents = hardwareComponents;
            // Both sequences are kept by reference, so later changes to the caller's collections
            // show up here. Null is allowed and differs from an empty sequence for anyone who
            // enumerates these without a null check.
            QualityChecks = qualityChecks;
        }

        /// <summary>
        /// Gets or sets the guid of the hardware set.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the name of the hardware set.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the hardware set is deleted.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Gets or sets the device the hardware set belongs to.
        /// </summary>
        public DeviceInfo Device { get; set; }

        /// <summary>
        /// Gets or sets the hardware components that make up the hardware set.
        /// </summary>
        public IEnumerable<HardwareComponentInfo> HardwareComponents { get; set; }

        /// <summary>
        /// Gets or sets the acceptance and quality checks made against the hardware set.
        /// </summary>
        public IEnumerable<AcceptanceQualityCheckInfo> QualityChecks { get; set; }
    }
}
