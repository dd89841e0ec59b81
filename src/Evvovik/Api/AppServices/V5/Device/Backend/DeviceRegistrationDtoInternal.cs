/*
 * Holds one current-shape device registration as the gateway writes it to XML and reads it back.
 * Every member is a public read-write property, which XmlSerializer needs to write and restore
 * each value.
 */
using System;
using Evvovik.Api.AppServices.V5.Types.Device;
using ScanMode = VelnoLin.Tools.Order.ScanMode;

namespace Evvovik.Api.AppServices.V5.Device.Backend
{
    public class DeviceRegistrationDtoInternal
    {
        /// <summary>
        /// XmlSerializer requires a public parameterless constructor. After deserialization every
        /// property, including LastUpdateTime, holds what the file stored, or its default if the
        /// element is absent.
        /// </summary>
        public DeviceRegistrationDtoInternal()
        {
        }

        /// <summary>
        /// Takes each field as given and stamps LastUpdateTime with the local clock, so a record
        /// built here carries its creation time rather than a value from the caller.
        /// </summary>
        public DeviceRegistrationDtoInternal(string uid,
                                             string displayName,
                                             byte[] deviceImage,
                                             DeviceState currentDeviceState,
                                             string[] exclusivelyBoundMachineNames,
                                             string[] acceptedTakeTypes,
                                             string acquisitionViewUrl,
                                             bool useWholeSpaceForAcquisitionView,
                                             string settingsViewUrl,
                                             string deviceStatusUrl,
                                             string location,
                                             UserDefinedInformationDtoInternal[] userDefinedInformations,
                                             ScanMode[] supportedScanModes,
                                             bool showInSettings)
        {
            Uid = uid;
            DisplayName = displayName;
            CurrentDeviceState = currentDeviceState;
            DeviceImage = deviceImage;
            // Arrays are assigned by reference, so later changes to the caller's arrays show up in
            // this record and in anything persisted from it afterwards.
            ExclusivelyBoundMachineNames = exclusivelyBoundMachineNames;
            AcceptedTakeTypes = acceptedTakeTypes;
            AcquisitionViewUrl = acquisitionViewUrl;
            UseWholeSpaceForAcquisitionView = useWholeSpaceForAcquisitionView;
            SettingsViewUrl = settingsViewUrl;
            DeviceStatusUrl = deviceStatusUrl;
            Location = location;
            UserDefinedInformations = userDefinedInformations;
            LastUpdateTime = DateTime.Now;
            SupportedScanModes = supportedScanModes;
            ShowInSettings = showInSettings;
        }

        public string Uid {
            get;
            set;
        }

        public string DisplayName {
            get;
            set;
        }

        public DeviceState CurrentDeviceState {
            get;
            set;
        }

        public byte[] DeviceImage {
            get;
            set;
        }

        public string[] ExclusivelyBoundMachineNames {
            get;
            set;
        }

        public string[] AcceptedTakeTypes {
            get;
            set;
        }

        public string AcquisitionViewUrl {
            get;
            set;
        }

        public bool UseWholeSpaceForAcquisitionView {
            get;
            set;
        }

        public string SettingsViewUrl {
            get;
            set;
        }

        public string DeviceStatusUrl {
            get;
            set;
        }

        /// <summary>
        /// Local time from DateTime.Now when the record is built through the full constructor; the
        /// XML round trip keeps whatever value was stored.
        /// </summary>
        public DateTime LastUpdateTime {
            get;
            set;
        }

        public string Location { get; set; }

        public UserDefinedInformationDtoInternal[] UserDefinedInformations { get; set; }

        public ScanMode[] SupportedScanModes { get; set; }

        /// <summary>
        /// Has no counterpart in the V4 stored shape.
        /// </summary>
        public bool ShowInSettings { get; set; }
    }
}
