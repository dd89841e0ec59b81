using System;
using System.Collections.Generic;

#pragma warning disable SA1618 // All type parameters must be documented

namespace VelnoLin.Api.DeviceService.V2.Types
{
    /// <summary>
    /// Information about a device.
    /// </summary>
    public sealed class DeviceInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceInfo"/> class.
        /// </summary>
        /// <param name="guid">The guid of the device.</param>
        /// <param name="deviceUid">The uid of the device.</param>
        /// <param name="deviceType">The type of the device.</param>
        /// <param name="isDeleted">Whether or not the device is deleted.</param>
        /// <param name="hardwareSets">The hardware sets made up of hardware components which make up the device.</param>
        public DeviceInfo(Guid guid, string deviceUid, string deviceType, bool isDeleted, IEnumerable<HardwareSetInfo> hardwareSets)
        {
            // No argument is checked, so null strings or a null set sequence pass through
            // unchanged. Properties have private setters, so these values are fixed once the
            // constructor returns, unlike the other info types, which have public setters.
            Guid = guid;
            DeviceUid = deviceUid;
            DeviceType = deviceType;
            IsDeleted = isDeleted;
            // The sequence is stored as passed, not copied. A lazy query is enumerated again on
            // each read, and a caller still holding a mutable list can change what this device
            // reports.
            HardwareSets = hardwareSets;
        }

        /// <summary>
        /// Gets the guid of the device.
        /// </summary>
        public Guid Guid { get; private set; }

        /// <summary>
        /// Gets the uid of the device.
        /// </summary>
        public string DeviceUid { get; private set; }

        /// <summary>
        /// Gets the type of the device.
        /// </summary>
        public string DeviceType { get; private set; }

        /// <summary>
        /// Gets the hardware sets that make up this device.
        /// </summary>
        public IEnumerable<HardwareSetInfo> HardwareSets { get; private set; }

        /// <summary>
        /// Gets a value indicating whether or not the device is deleted.
        /// </summary>
        public bool IsDeleted { get; private set; }
    }
}
