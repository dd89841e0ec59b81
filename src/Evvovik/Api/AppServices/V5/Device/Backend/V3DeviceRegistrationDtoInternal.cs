/*
 * Describes the oldest stored device shape, read from and written to files with the device_
 * prefix. Its XmlRoot names the same root element as the current record, so only the file prefix
 * and the serializer tell the two kinds of file apart. It holds a single bound machine name. It
 * has none of the location, user information or scan mode fields of the newer shapes.
 */
using System;
using Evvovik.Api.AppServices.V3.Types.Device;
using System.Xml.Serialization;

namespace Evvovik.Api.AppServices.V5.Device.Backend
{
    [XmlRoot("DeviceRegistrationDtoInternal")]
    public class V3DeviceRegistrationDtoInternal
    {
        public V3DeviceRegistrationDtoInternal()
        {
        }

        /// <summary>
        /// Stamps LastUpdateTime with DateTime.Now; every other field is stored exactly as passed,
        /// and arrays are stored by reference.
        /// </summary>
        public V3DeviceRegistrationDtoInternal(string uid,
                                          string displayName,
                                          byte[] deviceImage,
                                          DeviceState currentDeviceState,
                                          string exclusivelyBoundMachineName,
                                          string[] acceptedTakeTypes,
                                          string acquisitionViewUrl,
                                          bool useWholeSpaceForAcquisitionView,
                                          string settingsViewUrl,
                                          string deviceStatusUrl)
        {
            Uid = uid;
            DisplayName = displayName;
            CurrentDeviceState = currentDeviceState;
            DeviceImage = deviceImage;
            ExclusivelyBoundMachineName = exclusivelyBoundMachineName;
            AcceptedTakeTypes = acceptedTakeTypes;
            AcquisitionViewUrl = acquisitionViewUrl;
            UseWholeSpaceForAcquisitionView = useWholeSpaceForAcquisitionView;
            SettingsViewUrl = settingsViewUrl;
            DeviceStatusUrl = deviceStatusUrl;
            LastUpdateTime = DateTime.Now;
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

        /// <summary>
        /// This DeviceState is the one from the V3 types namespace, not the V5 one used by the
        /// current record.
        /// </summary>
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

        /// <summary>
        /// One machine name, where the newer shapes hold an array.
        /// </summary>
        public string ExclusivelyBoundMachineName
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
    }
}
