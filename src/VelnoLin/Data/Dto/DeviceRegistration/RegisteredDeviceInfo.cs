/*
 * Describes one registered device for data-contract serialization: its identity and state, the
 * machine names and take types it accepts, its view, settings, status and authentication URLs, its
 * location, user key-value details and supported scan modes.
 */
using System;
using System.Runtime.Serialization;
using VelnoLin.Tools.Order;

namespace VelnoLin.Data.Dto.DeviceRegistration
{
    [DataContract]
    public class RegisteredDeviceInfo
    {
        [DataMember]
        public string Uid { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public DeviceState CurrentDeviceState { get; set; }

        [DataMember]
        public string[] ExclusivelyBoundMachineNames { get; set; }

        [DataMember]
        public string[] AcceptedTakeTypes { get; set; }

        [DataMember]
        public string AcquisitionViewUrl { get; set; }

        [DataMember]
        public bool UseWholeSpaceForAcquisitionView { get; set; }

        [DataMember]
        public string SettingsViewUrl { get; set; }

        [DataMember]
        public string DeviceStatusUrl { get; set; }

        [DataMember]
        public string AuthenticationUrl { get; set; }

        [DataMember]
        public DateTime LastUpdateTime { get; set; }

        [DataMember]
        public string Location { get; set; }

        [DataMember]
        public UserDefinedInformation[] UserDefinedInformation { get; set; }

        [DataMember]
        public ScanMode[] SupportedScanModes { get; set; }

        /// <summary>
        /// ShowInSettings starts true only when the object is built through its constructor, since
        /// DataContractSerializer skips constructors and initializers when it reads data.
        /// </summary>
        [DataMember]
        public bool ShowInSettings { get; set; } = true;

        [DataMember]
        public string ServerThumbprint { get; set; }

        [DataMember]
        public byte[] EncryptedSecret { get; set; }
    }
}
