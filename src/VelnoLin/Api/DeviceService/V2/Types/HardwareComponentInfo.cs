using System;
using System.Collections.Generic;

namespace VelnoLin.Api.DeviceService.V2.Types
{
    /// <summary>
    /// Information about a hardware component.
    /// </summary>
    public sealed class HardwareComponentInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareComponentInfo"/> class.
        /// </summary>
        public HardwareComponentInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareComponentInfo"/> class.
        /// </summary>
        /// <param name="guid">The guid of the hardware component.</param>
        /// <param name="name">The name of the hardware component.</param>
        /// <param name="serialNumber">The serial number of the hardware component.</param>
        /// <param name="componentType">The type of the hardware component.</param>
        /// <param name="isDeleted">Whether or not the hardware component is deleted.</param>
        /// <param name="hardwareSets">The hardware sets the hardware component belongs to.</param>
        public HardwareComponentInfo(Guid guid, string name, string serialNumber, string componentType, bool isDeleted, IEnumerable<HardwareSetInfo> hardwareSets)
        {
            // Every value is stored as given, with no validation; null strings and a null sequence
            // are accepted. The parameterless constructor leaves Guid as Guid.Empty and IsDeleted
            // false, so a default instance cannot be told apart from one built with those values.
            Guid = guid;
            Name = name;
            SerialNumber = serialNumber;
            ComponentType = componentType;
            IsDeleted = isDeleted;
            // The component and its sets can point at each other through
            // HardwareSetInfo.HardwareComponents. Code that walks the graph recursively, such as a
            // serializer, will loop unless something in the chain is null or cycles are handled.
            HardwareSets = hardwareSets;
        }

        /// <summary>
        /// Gets or sets the guid of the hardware component.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the name of the hardware component.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the serial number of the hardware component.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the type of the hardware component.
        /// </summary>
        public string ComponentType { get; set; }

        /// <summary>
        /// Gets or sets the hardware sets that the hardware component belongs to.
        /// </summary>
        public IEnumerable<HardwareSetInfo> HardwareSets { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the hardware component is deleted.
        /// </summary>
        public bool IsDeleted { get; set; }
    }
}
