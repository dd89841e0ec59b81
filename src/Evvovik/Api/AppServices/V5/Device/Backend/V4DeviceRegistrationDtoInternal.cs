/*
 * Describes the intermediate stored device shape, kept in files with the V4_device_ prefix. Like
 * the V3 shape, it uses XmlRoot to take the current record's root element name. It carries every
 * field of the current record except ShowInSettings. Its DeviceState comes from the V4 types
 * namespace, and its scan modes from the shared VelnoLin ScanMode enum.
 */
using System;
using System.Xml.Serialization;
using Evvovik.Api.AppServices.V4.Types.Device;
using ScanMode = VelnoLin.Tools.Order.ScanMode;

namespace Evvovik.Api.AppServices.V5.Device.Backend
{
    [XmlRoot("DeviceRegistrationDtoInternal")]
    public class V4DeviceRegistrationDtoInternal
    {
        /// <summary>
        /// XmlSerializer needs this constructor: it creates the object empty and fills the
        /// properties from the file, so LastUpdateTime then comes from the stored element.
        /// </summary>
        public V4DeviceRegistrationDtoInternal()
        {
        }

        /// <summary>
        /// Takes the same parameters in the same order as the current record's constructor, minus
        /// showInSettings. LastUpdateTime is set from the local clock, not passed in.
        /// </summary>
        public V4DeviceRegistrationDtoInternal(string uid,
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
                                          ScanMode[] supportedScanModes)
        {
            Uid = uid;
            DisplayName = displayName;
            CurrentDeviceState = currentDeviceState;
            DeviceImage = deviceImage;
            ExclusivelyBoundMachineNames = exclusivelyBoundMachineNames;
            AcceptedTakeTypes = acceptedTakeTypes;
            AcquisitionViewUrl = acquisitionViewUrl;
            UseWholeSpaceForAcquisitionView = useWholeSpaceForAcquisitionView;
            SettingsViewUrl = settingsViewUrl;
            DeviceStatusUrl = deviceStatusUrl;
            Location = location;
            // Entries use the same UserDefinedInformationDtoInternal type as the current record,
            // so they can be moved between the two shapes without conversion.
            UserDefinedInformations = userDefinedInformations;
            LastUpdateTime = DateTime.Now;
            SupportedScanModes = supportedScanModes;
        }

        public string Uid
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        public DeviceState CurrentDeviceState
        {
            get;
            set;
        }

        public byte[] DeviceImage
        {
            get;
            set;
        }

        public string[] ExclusivelyBoundMachineNames
        {
            get;
            set;
        }

        public string[] AcceptedTakeTypes
        {
            get;
            set;
        }

        public string AcquisitionViewUrl
        {
            get;
            set;
        }

        public bool UseWholeSpaceForAcquisitionView
        {
            get;
            set;
        }

        public string SettingsViewUrl
        {
            get;
            set;
        }

        public string DeviceStatusUrl
        {
            get;
            set;
        }

        public DateTime LastUpdateTime
        {
            get;
            set;
        }

        public string Location { get; set; }

        public UserDefinedInformationDtoInternal[] UserDefinedInformations { get; set; }

        /// <summary>
        /// Values are VelnoLin ScanMode members; ToV4ScanModes turns them into the V4 API enum and
        /// throws on anything other than dostandard or dooem.
        /// </summary>
        public ScanMode[] SupportedScanModes { get; set; }
    }
}
